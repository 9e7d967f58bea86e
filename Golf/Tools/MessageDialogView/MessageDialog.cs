/*
 * Shows errors and warnings in a message box on the UI thread (callers may be on any thread) and
 * logs them, a warning unless asked to skip logging.
 */
using System;
using System.Windows;
using BrisaVo.App.Logs;
using Golf.Bl.Tools;

namespace Golf.Tools.MessageDialogView
{
    public class MessageDialog : IMessageDialog
    {
        private readonly ILogger _logger;
        private readonly IUiThread _uiThread;

        public MessageDialog(ILogger logger, IUiThread uiThread)
        {
            _logger = logger;
            _uiThread = uiThread;
        }

        /// <summary>
        /// Uses the Error image, which show maps to the error icon.
        /// </summary>
        public void Error(Exception ex)
        {
            Error(ex, MessageDialogImage.Error);
        }

        public void Error(Exception ex, MessageDialogImage image)
        {
            // The logger receives the whole exception, while the box shows only its Message.
            _logger.Error(ex);
            show(ex.Message, "Error", image);
        }

        public void Warning(string message)
        {
            // Logs the warning before showing it.
            Warning(message, false);
        }

        public void Warning(string message, bool skipLogging)
        {
            if (!skipLogging)
                _logger.Warning(message);
            show(message, "Warning", MessageDialogImage.Warning);
        }

        private void show(string message, string caption, MessageDialogImage image)
        {
            // Disconnected shares the error icon, and any image not named here falls back to
            // Information.
            var icon = image == MessageDialogImage.Error || image == MessageDialogImage.Disconnected ? MessageBoxImage.Error
                : image == MessageDialogImage.Warning ? MessageBoxImage.Warning
                : image == MessageDialogImage.Question ? MessageBoxImage.Question
                : MessageBoxImage.Information;
            // The box is opened through IUiThread.Execute, so errors raised on background tasks,
            // such as a progress runner's action, can still be shown.
            _uiThread.Execute(() => MessageBox.Show(message, caption, MessageBoxButton.OK, icon));
        }
    }
}
