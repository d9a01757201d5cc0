/*
 * Runs whole jobs end to end: two cross-validation jobs whose printed mean accuracy must beat
 * chance, and a MetaTree2 trained on two thirds of iris and scored on the held-out third.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Brivodex.InTrees;
using InTreesPrg;
using Xunit;

namespace Brivodex.Tests {
   public class JobTests {
      static double PrintedAccuracy( string output ) {
         // Takes the first line shaped like those Series.ToStringAllSeries writes for a series
         // named Accuracy. The decimal separator may be a comma under the current culture.
         Match match = Regex.Match( output, @"Accuracy: mean (\d+[.,]\d+)" );
         // On failure the message shows the whole output.
         Assert.True( match.Success, output );
         return double.Parse( match.Groups[1].Value.Replace( ',', '.' ), CultureInfo.InvariantCulture );
      }

      [Fact]
      public void TreeTestCrossValidatesOnMushrooms() {
         Project project = TestData.NewProject();
         // 30 of the 50 mushrooms are poisonous, so always saying so scores 0.6.
         Assert.True( PrintedAccuracy( TestData.Output( () => InTreesExpl.TreeTest_CV( project ) ) ) > 0.8 );
      }

      [Fact]
      public void MultiTreeTestCrossValidatesOnIris() {
         Project project = TestData.NewProject();
         // Three classes of 50 each: chance is a third.
         Assert.True( PrintedAccuracy( TestData.Output( () => InTreesExpl.MultiTreeTest_CV( project ) ) ) > 0.8 );
      }

      [Fact]
      public void MetaTree2ClassifiesAHeldOutTable() {
         Project project = TestData.NewProject();
         IDataTable iris = ( IDataTable )project.Create( TestData.Loader( project, "iris.dat" ) ).GetOutput( "Dataset" );
         List<int> training = new List<int>(), test = new List<int>();
         // Every third instance (0, 3, ..., 147 of 150) is held out, giving 50 test and 100
         // training instances.
         for (int i = 0; i < iris.InstanceCount; i++)
            ( i % 3 == 0 ? test : training ).Add( i );
         Capsule pair = TestData.Pair( project, iris.Select( training ), iris.Select( test ) );
         ConfigBase meta = project.GetConfiguration( "META TREE2" );
         // Only the pair's training table reaches the tree, and the test table is scored below.
         meta.Inputs.Bind( "Dataset", pair, "Training dataset" );
         IClassifier classifier = ( IClassifier )project.Create( meta ).GetOutput( "Classifier" );

         IDataTable held = iris.Select( test );
         IVectorEnumerator predicted = classifier.Classify( held ).FeatureEnumerator();
         IVectorEnumerator targets = ( ( ITargets )held ).Targets.FeatureEnumerator();
         // One GoToInstance(0) puts the value of every instance in Vector, indexed by instance.
         predicted.GoToInstance( 0 );
         targets.GoToInstance( 0 );
         int correct = 0;
         for (int i = 0; i < held.InstanceCount; i++)
            if (predicted.Vector[i] == targets.Vector[i])
               correct++;
         // 0.85 of 50 is 42.5, so at least 43 predictions must match.
         Assert.True( correct > 0.85 * held.InstanceCount, correct + " of " + held.InstanceCount );
      }
   }
}
