using System;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.Common;
using NLog;

namespace BelteTix.NIR.ModuleConfig.Persistence
{
    /// <summary>
    /// Saves the controller's products to an XML document on a worker thread, one element per
    /// product (ProductData0, ProductData1, ...), and reports progress as it goes.
    /// </summary>
    public class SaveProducts
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly INirControllerContext _context;

        public SaveProducts(INirControllerContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        /// <summary>
        /// Null until a save has read every product.
        /// </summary>
        public XmlDocument XmlDataDocument { get; private set; }

        /// <summary>
        /// A failed read faults the task with the controller's exception; a cancellation between
        /// products ends it cancelled, without a document.
        /// </summary>
        public Task SaveAsync(byte productCount, CancellationToken cancelToken, IProgress<double> progress)
        {
            return Task.Run(() => SaveToXml(productCount, cancelToken, progress), cancelToken);
        }

        private void SaveToXml(byte productCount, CancellationToken token, IProgress<double> progress)
        {
            try
            {
                var dataStorage = new XmlStoreWrite();
                for (byte index = 0; index < productCount; index++)
                {
                    token.ThrowIfCancellationRequested();
                    dataStorage.WriteToXml(_context.ReadProductAt(index), Array.Empty<string>(), $"{nameof(ProductData)}{index}");
                    progress.Report(100d * (index + 1) / productCount);
                }

                XmlDataDocument = dataStorage.XmlDataDocument;
            }
            catch (OperationCanceledException)
            {
                Log.Debug("Save products operation cancelled.");
                throw;
            }
            progress.Report(100);
        }
    }
}
