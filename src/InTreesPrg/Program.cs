/*
 * Creates a project with a local task manager and runs both tree tests in turn. It then prints the
 * user processor time and wall-clock time those tests used.
 */
using System;

using Brivodex;

namespace InTreesPrg
{
	class Program
	{
    static void Main(string[] args)
    {
      Project project = null;

      try 
      {
        project = new Project(new LocalTaskMgr());

        project.LoadAssembly("TutorialPrg");

        TimeSpan  start_proc = System.Diagnostics.Process.GetCurrentProcess().UserProcessorTime;
        DateTime  start_time = DateTime.Now;

        InTreesExpl.TreeTest_CV(project);

        InTreesExpl.MultiTreeTest_CV(project);
        project.Close();
        TimeSpan  stop_proc = System.Diagnostics.Process.GetCurrentProcess().UserProcessorTime;
        DateTime  stop_time = DateTime.Now;
        // Ticks are divided by 10000 to get whole milliseconds before the cast, so 12,345,678
        // ticks print as 1.234 s.
        Console.WriteLine("  Time consumed (proc/real): {0} s / {1} s",
                          (double) ((stop_proc.Ticks-start_proc.Ticks)/TimeSpan.TicksPerMillisecond)/1000,
                          (double) ((stop_time-start_time).Ticks/TimeSpan.TicksPerMillisecond)/1000);

      }
      catch (Exception exception) 
      {
        Console.WriteLine("Exception: " + exception.Message);
        // Closes the project only if its constructor succeeded; no times are printed on failure.
        if (project != null) project.Close();
      }
    }
	}
}
