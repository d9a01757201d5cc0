using System;
using System.IO;
using Brivodex;
using Xunit;

// The tests read Console output and the working folder, so none runs beside another.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Brivodex.Tests {
   /// <summary>The project as Program.Main sets it up, data loaded through it, and captured output.</summary>
   static class TestData {
      public static Project NewProject() {
         Directory.SetCurrentDirectory( AppContext.BaseDirectory );
         Project project = new Project( new LocalTaskMgr() );
         project.LoadAssembly( "TutorialPrg" );
         return project;
      }

      public static ConfigBase Loader( Project project, string fileName ) {
         ConfigBase loader = project.GetConfiguration( "GM data loader" );
         ( ( DataLoaderConfig )loader.Configuration ).InputFileName = fileName;
         return loader;
      }

      public static IDataTable Load( Project project, string text ) {
         string fileName = Path.GetTempFileName();
         File.WriteAllText( fileName, text );
         try {
            return ( IDataTable )project.Create( Loader( project, fileName ) ).GetOutput( "Dataset" );
         } finally {
            File.Delete( fileName );
         }
      }

      /// <summary>A capsule whose outputs "Training dataset" and "Test dataset" are the tables.</summary>
      public static Capsule Pair( Project project, IDataTable training, IDataTable test ) {
         return project.Create( new ConfigBase( typeof( TrainTestPair ), new TrainTestPairConfig( training, test ) ) );
      }

      public static string Output( Action action ) {
         TextWriter console = Console.Out;
         StringWriter output = new StringWriter();
         Console.SetOut( output );
         try {
            action();
         } finally {
            Console.SetOut( console );
         }
         return output.ToString();
      }
   }
}
