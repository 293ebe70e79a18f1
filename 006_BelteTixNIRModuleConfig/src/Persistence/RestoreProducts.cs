using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.Common;
using NLog;

namespace BelteTix.NIR.ModuleConfig.Persistence
{
    /// <summary>
    /// Writes the products of a document that <see cref="SaveProducts"/> made back to the
    /// controller on a worker thread, each at its own index, and reports progress as it goes.
    /// </summary>
    public class RestoreProducts
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly INirControllerContext _context;
        private readonly XmlDocument _xmlDocument;

        public RestoreProducts(XmlDocument xmlDocument, INirControllerContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _xmlDocument = xmlDocument ?? throw new ArgumentNullException(nameof(xmlDocument));
        }

        /// <summary>
        /// A failed write faults the task with the controller's exception; a cancellation between
        /// products stops the restore there and ends the task cancelled.
        /// </summary>
        public Task RestoreAsync(CancellationToken cancelToken, IProgress<double> progress)
        {
            return Task.Run(() => RestoreFromXml(cancelToken, progress), cancelToken);
        }

        private void RestoreFromXml(CancellationToken token, IProgress<double> progress)
        {
            try
            {
                var dataStorage = new XmlStoreRead(_xmlDocument);
                var products = new List<ProductData>();
                ProductData product;
                while ((product = dataStorage.ReadFromXml<ProductData>(Array.Empty<string>(), $"{nameof(ProductData)}{products.Count}")) != null)
                {
                    products.Add(product);
                }

                for (var i = 0; i < products.Count; i++)
                {
                    token.ThrowIfCancellationRequested();
                    _context.UpdateProductAt(products[i].Index, products[i]);
                    progress.Report(100d * (i + 1) / products.Count);
                }
            }
            catch (OperationCanceledException)
            {
                Log.Debug("Restore products operation cancelled.");
                throw;
            }
            progress.Report(100);
        }
    }
}
