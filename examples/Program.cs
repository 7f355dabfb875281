using System;

namespace Examples
{
	/// <summary>One example a part: Examples.exe &lt;part&gt; [arguments].</summary>
	internal static class Program
	{
		[STAThread]
		private static int Main(string[] args)
		{
			switch (args.Length == 0 ? string.Empty : args[0])
			{
				case "report-designer":
					ReportDesigner.Run();
					return 0;
				default:
					Console.Error.WriteLine("usage: Examples.exe report-designer");
					return 2;
			}
		}
	}
}
