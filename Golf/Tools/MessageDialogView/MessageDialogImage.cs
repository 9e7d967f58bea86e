/*
 * Lists the images a message dialog can show; IMessageDialog.Error can take one with an exception.
 */
namespace Golf.Tools.MessageDialogView {
	public enum MessageDialogImage {
		Warning,
		Question,
		Information,
		Error,
		Ok,
		Disconnected,
	}
}
