using System;
using System.Reflection;
using System.Windows.Forms;

namespace Package.SQLPackage
{
	internal static class PackageUtils
	{
		public static string GetPackageName()
		{
			return Assembly.GetExecutingAssembly().GetName().Name;
		}

		public static void ShowMsg(Exception ex)
		{
			MessageBox.Show(ex.Message, GetPackageName(), MessageBoxIcon.Error);
		}
	}

	/// <summary>
	/// The dialog's three-argument message box: an OK box with the given icon.
	/// </summary>
	internal static class MessageBox
	{
		public static DialogResult Show(string text, string caption, MessageBoxIcon icon)
		{
			return System.Windows.Forms.MessageBox.Show(text, caption, MessageBoxButtons.OK, icon);
		}
	}
}
