using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Package.SQLPackage
{
	internal static class PackageApplication
	{
		/// <summary>
		/// The first argument, if any, names the ExecutionMode.
		/// </summary>
		[STAThread]
		private static void Main(string[] args)
		{
			ExecutionMode execMode = ExecutionMode.Unassigned;
			if(args.Length > 0)
				execMode = (ExecutionMode)Enum.Parse(typeof(ExecutionMode), args[0], true);

			Application.Run(new FormSelectDatabase(new PackageExecutor(), execMode, String.Empty));
		}

		/// <summary>
		/// A log file for the mode in the program's own folder.
		/// </summary>
		public static string LocalLogFile(ExecutionMode execMode)
		{
			string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			return Path.Combine(folder, String.Format("{0}_{1}.log", PackageUtils.GetPackageName(), execMode));
		}
	}
}
