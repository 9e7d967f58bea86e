/*
 * Lists the kinds of message dialog, including Yes/No and Yes/No/Cancel confirmations.
 */
namespace Golf.Tools.MessageDialogView {
	public enum MessageDialogType {
		ConfirmationWithYesNo,
		ConfirmationWithYesNoCancel,
		Information,
		Error,
		Warning
	}
}
