using System;

namespace Golf.Tools.MessageDialogView {
	public interface IMessageDialog {
		/// <summary>
		/// Display Error in MessageDialogView
		/// </summary>
		/// <param name="ex">Exception</param>
		void Error(Exception ex);

		/// <summary>
		/// Display Error in MessageDialogView
		/// </summary>
		/// <param name="ex">Exception</param>
		/// <param name="image">Image</param>
		void Error(Exception ex, MessageDialogImage image);

		/// <summary>
		/// Display warning in MessageDialogView
		/// </summary>
		/// <param name="message">message</param>
		void Warning(string message);

		/// <summary>
		/// Display warning in MessageDialogView
		/// </summary>
		/// <param name="message">message</param>
		/// <param name="skipLogging">skipLogging</param>
		void Warning(string message,bool skipLogging);
	}
}
