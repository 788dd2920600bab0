 /*
  * Holds one shared clipboard format name as a settable static string.
  */
 namespace Torridex.Client {

	public static class DefaultString {
		public static string ClipboardFormat = "BBQ_RichTextBox_Format";
	}
}
