/*
 * Restores a controller's saved settings from an XML document and writes them back through the
 * controller context. RestoreAsync runs the work on a pool thread. RestoreFromXml wraps the
 * document in one XmlStoreRead and applies five sections in a fixed order: system variables, the
 * three optional label settings, then auto shift. Each section method catches and logs its own
 * errors, so one bad section does not stop the later ones. Cancellation is checked only between
 * sections, and progress is reported after each section as a running total.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.Core.Helpers;
using NLog;

namespace BelteTix.NIR.ModuleConfig.Persistence
{
    public class RestoreControllerSettings
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly INirControllerContext _context;
        private readonly XmlDocument _xmlDocument;
        /// <summary>
        /// Running percentage for a single restore, reset to zero at the start of RestoreFromXml
        /// before any section is applied.
        /// </summary>
        private double _progressValue;

        public RestoreControllerSettings(XmlDocument xmlDocument, INirControllerContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _xmlDocument = xmlDocument ?? throw new ArgumentNullException(nameof(xmlDocument));
        }

        public Task RestoreAsync(CancellationToken cancelToken, IProgress<double> progress)
        {
            // Because the token is also passed to Task.Run, a token that is already cancelled
            // before the work starts yields a cancelled task without RestoreFromXml running at
            // all.
            return Task.Run(() => RestoreFromXml(cancelToken, progress), cancelToken);
        }

        /// <summary>
        /// The actual process of restoring the controller settings.
        /// </summary>
        private void RestoreFromXml(CancellationToken token, IProgress<double> progress)
        {
            try
            {
                _progressValue = 0d;
                var dataStorage = new XmlStoreRead(_xmlDocument);

                // Checked only between sections, so a section that is already running is never
                // interrupted.
                token.ThrowIfCancellationRequested();
                RestoreSystemVariables(dataStorage);
                // The per-section weights are 6.1, 22, 22, 22 and 17.5, which add up to 89.6
                // rather than 100, so only the final Report(100) moves the bar to the end.
                _progressValue += 6.1;
                progress.Report(_progressValue);

                token.ThrowIfCancellationRequested();
                RestoreOptLabel1Settings(dataStorage);
                _progressValue += 22.0;
                progress.Report(_progressValue);

                token.ThrowIfCancellationRequested();
                RestoreOptLabel2Settings(dataStorage);
                _progressValue += 22.0;
                progress.Report(_progressValue);

                token.ThrowIfCancellationRequested();
                RestoreOptLabel3Settings(dataStorage);
                _progressValue += 22.0;
                progress.Report(_progressValue);

                token.ThrowIfCancellationRequested();
                RestoreAutoShift(dataStorage);
                _progressValue += 17.5;
                progress.Report(_progressValue);

                progress.Report(100);
            }
            catch (OperationCanceledException)
            {
                // Rethrown unchanged; since it comes from the same token given to Task.Run, the
                // task returned by RestoreAsync ends as cancelled rather than faulted.
                Log.Debug("Restore controller settings operation cancelled.");
                throw;
            }
            catch (InvalidDataException e)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error(e, "Exception occured restoring controller data.");
                }

                // The InvalidDataException becomes the inner exception. Exceptions of any other
                // type leave this method without being logged or wrapped here.
                throw new InvalidOperationException("Unable to restore controller settings.", e);
            }
            progress.Report(100);
        }

        /// <summary>
        /// Restore the 'system variables'.
        /// </summary>
        /// <remarks>Does not throw an exception on error. Simply logs the error.</remarks>
        private void RestoreSystemVariables(XmlStoreRead dataStorage)
        {
            try
            {
                // ReflectOn turns the two property expressions into the names HostStatusByte1 and
                // HostStatusByte2, and ReadFromXml receives them together with the type to read.
                // The result is handed to WriteSystemVariables rather than assigned to a property.
                _context.WriteSystemVariables(dataStorage.ReadFromXml<SystemVariables>(ReflectOn<SystemVariables>.GetProperty(x => x.HostStatusByte1).Name,
                    ReflectOn<SystemVariables>.GetProperty(x => x.HostStatusByte2).Name));
            }
            catch (Exception e)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error(e, "Exception occurred restoring system variables.");
                }
            }
        }

        /// <summary>
        /// Restore the 'optional label 1' settings.
        /// </summary>
        /// <remarks>Does not throw an exception on error. Simply logs the error.</remarks>
        private void RestoreOptLabel1Settings(XmlStoreRead dataStorage)
        {
            try
            {
                // Label settings are read with an empty name array and the string OptLabels1. The
                // methods for labels 2 and 3 differ only in that string and in the context
                // property they assign.
                _context.OptionalLabel1Settings = dataStorage.ReadFromXml<OptionalLabelSettings>(Array.Empty<string>(), "OptLabels1");
            }
            catch (Exception e)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error(e, "Exception occurred restoring optional label 1 settings.");
                }
            }
        }

        /// <summary>
        /// Restore the 'optional label 2' settings.
        /// </summary>
        /// <remarks>Does not throw an exception on error. Simply logs the error.</remarks>
        private void RestoreOptLabel2Settings(XmlStoreRead dataStorage)
        {
            try
            {
                _context.OptionalLabel2Settings = dataStorage.ReadFromXml<OptionalLabelSettings>(Array.Empty<string>(), "OptLabels2");
            }
            catch (Exception e)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error(e, "Exception occurred restoring optional label 2 settings.");
                }
            }
        }

        /// <summary>
        /// Restore the 'optional label 3' settings.
        /// </summary>
        /// <remarks>Does not throw an exception on error. Simply logs the error.</remarks>
        private void RestoreOptLabel3Settings(XmlStoreRead dataStorage)
        {
            try
            {
                _context.OptionalLabel3Settings = dataStorage.ReadFromXml<OptionalLabelSettings>(Array.Empty<string>(), "OptLabels3");
            }
            catch (Exception e)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error(e, "Exception occurred restoring optional label 3 settings.");
                }
            }
        }

        /// <summary>
        /// Restore the 'auto shift' settings.
        /// </summary>
        /// <remarks>Does not throw an exception on error. Simply logs the error.</remarks>
        private void RestoreAutoShift(XmlStoreRead dataStorage)
        {
            try
            {
                _context.WriteAutoShiftData(dataStorage.ReadFromXml<AutoShiftData>(ReflectOn<AutoShiftData>.GetProperty(x => x.CurrentShift).Name));
            }
            catch (NotSupportedException)
            {
                // A NotSupportedException is logged only as a warning. Any other error is logged
                // at error level, without the IsErrorEnabled check that the other sections make.
                Log.Warn("Auto shift not supported in this controller version.");
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception occurred restoring auto shift settings.");
            }
        }
    }
}
