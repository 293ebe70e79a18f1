/*
 * Reads a controller's settings through the context and writes them into one XML document on a
 * worker thread, reporting progress up to 100. SaveAsync runs SaveToXml, which passes a single
 * XmlStoreWrite through each step in turn: system variables first, then the three optional label
 * sections, then auto shift data. Only a failure to read the system variables aborts the save.
 * Cancellation is caught and logged, and it leaves XmlDataDocument as it was.
 */
using BelteTix.NIR.Controller;
using BelteTix.NIR.Core;
using BelteTix.NIR.Core.Helpers;
using NLog;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace BelteTix.NIR.ModuleConfig.Persistence
{
    public class SaveControllerSettings
    {
        #region Private variables

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly INirControllerContext _context;
        /// <summary>
        /// Running progress total, reset at the start of each save. The step sizes add up to 6.1 +
        /// 3 × 22 + 17.5 = 89.6, so the last report jumps from 89.6 to 100.
        /// </summary>
        private double _progressValue;

        #endregion

        #region Constructor

        public SaveControllerSettings(INirControllerContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Assigned only after every step has run without cancellation; before the first such save
        /// it is null.
        /// </summary>
        public XmlDocument XmlDataDocument { get; private set; }

        /// <summary>
        /// Assigned only when the read succeeds, because the null check throws before the
        /// assignment.
        /// </summary>
        public Controller.Common.SystemVariables SystemVariables { get; private set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Any failure other than cancellation is rethrown wrapped in InvalidOperationException. A
        /// cancellation is swallowed here, so the task from SaveAsync completes normally instead of
        /// showing as cancelled.
        /// </summary>
        private void SaveToXml(CancellationToken token, IProgress<double> progress)
        {
            try
            {
                _progressValue = 0;
                // All steps write into this one writer, so every section ends up in the same
                // document.
                var dataStorage = new XmlStoreWrite();
                token.ThrowIfCancellationRequested();
                // The product step needs the product count, so unread system variables fail the save.
                SystemVariables = SaveSystemVariables(dataStorage) ?? throw new InvalidOperationException("The system variables could not be read.");
                _progressValue += 6.1;
                progress.Report(_progressValue);
                token.ThrowIfCancellationRequested();
                // Each later part logs and swallows its own exceptions, so a failing part leaves
                // its section out of the document and the save continues.
                SaveOptLabel1Settings(dataStorage);
                _progressValue += 22;
                progress.Report(_progressValue);
                token.ThrowIfCancellationRequested();
                SaveOptLabel2Settings(dataStorage);
                _progressValue += 22;
                progress.Report(_progressValue);
                token.ThrowIfCancellationRequested();
                SaveOptLabel3Settings(dataStorage);
                _progressValue += 22;
                progress.Report(_progressValue);
                token.ThrowIfCancellationRequested();
                SaveAutoShift(dataStorage);
                _progressValue += 17.5;
                progress.Report(_progressValue);
                token.ThrowIfCancellationRequested();
                XmlDataDocument = dataStorage.XmlDataDocument;
                progress.Report(100);
            }
            catch (OperationCanceledException)
            {
                Log.Debug("Save controller settings operation cancelled.");
            }
            catch (Exception e)
            {
                if (Log.IsErrorEnabled)
                    Log.Error(e, "Exception occured saving controller data.");

                // This also wraps the InvalidOperationException raised when the system variables
                // could not be read.
                throw new InvalidOperationException("Unable to save controller settings.", e);
            }
            finally
            {
                // Runs on every exit, so a cancelled or failed save still shows full progress, and
                // a successful one reports 100 twice.
                progress.Report(100);
            }
        }

        private Controller.Common.SystemVariables SaveSystemVariables(XmlStoreWrite dataStorage)
        {
            try
            {
                var sv = _context.ReadSystemVariables();
                // HostStatusByte1 and HostStatusByte2 are kept out of the XML. Their names come
                // from property expressions, so renaming the properties keeps this list correct.
                var excludeList = new List<string> { ReflectOn<Controller.Common.SystemVariables>.GetProperty(x => x.HostStatusByte1).Name, ReflectOn<Controller.Common.SystemVariables>.GetProperty(x => x.HostStatusByte2).Name };
                dataStorage.WriteToXml(sv, excludeList.ToArray());
                return sv;
            }
            catch (Exception e)
            {
                if (Log.IsErrorEnabled)
                    Log.Error(e, "Exception occurred saving system variables.");
            }

            // Null tells SaveToXml that the read or write failed, and SaveToXml then stops the
            // save.
            return null;
        }

        private void SaveOptLabel1Settings(XmlStoreWrite dataStorage)
        {
            try
            {
                // CurrentLabel is excluded and the section is named OptLabels1; labels 2 and 3
                // follow the same pattern with their own section names.
                dataStorage.WriteToXml(_context.OptionalLabel1Settings, new[] { "CurrentLabel" }, "OptLabels1");
            }
            catch (Exception e)
            {
                if (Log.IsErrorEnabled)
                    Log.Error(e, "Exception occurred saving optional label 1 settings.");
            }
        }

        private void SaveOptLabel2Settings(XmlStoreWrite dataStorage)
        {
            try
            {
                dataStorage.WriteToXml(_context.OptionalLabel2Settings, new[] { "CurrentLabel" }, "OptLabels2");
            }
            catch (Exception e)
            {
                if (Log.IsErrorEnabled)
                    Log.Error(e, "Exception occurred saving optional label 2 settings.");
            }
        }

        private void SaveOptLabel3Settings(XmlStoreWrite dataStorage)
        {
            try
            {
                dataStorage.WriteToXml(_context.OptionalLabel3Settings, new[] { "CurrentLabel" }, "OptLabels3");
            }
            catch (Exception e)
            {
                if (Log.IsErrorEnabled)
                    Log.Error(e, "Exception occurred saving optional label 3 settings.");
            }
        }

        private void SaveAutoShift(XmlStoreWrite dataStorage)
        {
            try
            {
                // Unlike the label steps, this passes no exclusions and no section name.
                dataStorage.WriteToXml(_context.ReadAutoShiftData());
            }
            catch (NotSupportedException)
            {
                // A controller that does not support auto shift is an expected case, so it is
                // logged as a warning and the document simply lacks this section.
                Log.Warn("Auto shift not supported in this controller version.");
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception occurred saving auto shift settings.");
            }
        }

        #endregion

        #region Public Methods

        public Task SaveAsync(CancellationToken cancelToken, IProgress<double> progress)
        {
            // The token is also given to Task.Run, so a token already cancelled before the work
            // starts gives a cancelled task without running SaveToXml.
            return Task.Run(() => SaveToXml(cancelToken, progress), cancelToken);
        }

        #endregion
    }
}
