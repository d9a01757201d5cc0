/*
 * Tests the tree-learning stack through a Project: how the data loader parses text, how INTREE
 * pruning modes act, when pruning setups are refused, how a grown tree classifies, and how
 * stopping criteria, split ratings and Pruning2 tables behave. InTree and Dt build tree
 * configurations bound to a capsule that carries a training table and a test table. Iris loads
 * iris.dat and pairs it with itself. Tree runs print to the console, so TestData.Output captures
 * that text for checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Brivodex.InTrees;
using Brivodex.InTrees.Implements;
using Xunit;

namespace Brivodex.Tests {
   public class RuleTests {
      /// <summary>
      /// xUnit builds a new class instance for each test, so every test gets its own project.
      /// NewProject also moves the working folder, so a relative name such as "iris.dat" resolves
      /// there.
      /// </summary>
      Project project = TestData.NewProject();

      /// <summary>An INTREE with binary tests and Gini, bound to the pair's training table.</summary>
      ConfigBase InTree( Capsule pair, byte pruningMode, IPruning pruning, int nodeCount ) {
         ConfigBase treeConfig = project.GetConfiguration( "INTREE" );
         InTreeConfig config = ( InTreeConfig )treeConfig.Configuration;
         config.NodeTestGenerator = new BinaryTestGenerator();
         config.NodeTestSelector = new Gini();
         config.StoppingCriterium = new NaturalStoppingCriterium();
         config.TargetSelector = new TargetSelector();
         config.Pruning = pruning;
         // Only manual pruning is checked against NodeCount here: with 2, the run reports 2
         // leaves.
         config.PruningConfig = new Pruning2Config { NodeCount = nodeCount };
         config.PruningMode = pruningMode;
         // INTREE names its input "Dataset", while DT names it "Train dataset"; both take the
         // pair's "Training dataset" output.
         treeConfig.Inputs.Bind( "Dataset", pair, "Training dataset" );
         return treeConfig;
      }

      /// <summary>An unpruned DT with binary tests and Gini on the pair's training table.</summary>
      ConfigBase Dt( Capsule pair ) {
         ConfigBase treeConfig = project.GetConfiguration( "DT" );
         DTConfig config = ( DTConfig )treeConfig.Configuration;
         config.NodeTestGenerator = new BinaryTestGenerator();
         config.NodeTestSelector = new Gini();
         config.StoppingCriterium = new NaturalStoppingCriterium();
         config.TargetSelector = new TargetSelector();
         treeConfig.Inputs.Bind( "Train dataset", pair, "Training dataset" );
         return treeConfig;
      }

      Capsule Iris() {
         IDataTable iris = ( IDataTable )project.Create( TestData.Loader( project, "iris.dat" ) ).GetOutput( "Dataset" );
         // The same table serves as training and test data, so accuracies here are measured on the
         // data the tree learned from.
         return TestData.Pair( project, iris, iris );
      }

      [Fact]
      public void LoaderReadsContinuousNominalAndMissingValues() {
         // The blank line is skipped, so there are 3 instances. Column 0 has only numbers, so it
         // is continuous with 0 values. Column 1 holds a and b. The last column is the target: x
         // twice and y once, giving counts {2, 1}.
         IDataTable table = TestData.Load( project, "1.5,a,x\n\n?,b,y\n2,?,x\n" );
         Assert.Equal( 3, table.InstanceCount );
         Assert.Equal( 0, table.FeaturesInfo[0].NrValues );
         Assert.Equal( 2, table.FeaturesInfo[1].NrValues );
         Assert.Equal( "b", table.FeaturesInfo[1].Value( 1 ) );
         Assert.Equal( new[] { 2, 1 }, ( ( ITargets )table ).Targets.FeatureStatistics.counts );
         IVectorEnumerator enumerator = table.InstanceEnumerator();
         enumerator.GoToInstance( 1 );
         Assert.Equal( new[] { true, false }, enumerator.Missing );
         // The nominal "b" is stored as its value index, which is 1.
         Assert.Equal( 1f, enumerator.Vector[1] );
         enumerator.GoToInstance( 2 );
         Assert.Equal( new[] { false, true }, enumerator.Missing );
         Assert.Equal( 2f, enumerator.Vector[0] );
      }

      [Fact]
      public void LoaderRefusesARaggedLineAndAMissingFile() {
         FormatException ragged = Assert.Throws<FormatException>( () => TestData.Load( project, "1,a\n2,b\n3\n" ) );
         Assert.Contains( "Line 3", ragged.Message );
         Assert.Throws<FileNotFoundException>( () => project.Create( TestData.Loader( project, "no such file.dat" ) ) );
      }

      [Fact]
      public void ManualPruningKeepsNodeCountLeavesAndNoneKeepsAll() {
         Capsule iris = Iris();
         // Output captures what the run prints; its first line is the leaf count.
         string none = TestData.Output( () => project.Create( InTree( iris, InTreeConfig.PRUNING_NONE, new Pruning2(), 2 ) ) );
         string manual = TestData.Output( () => project.Create( InTree( iris, InTreeConfig.PRUNING_MANUAL, new Pruning2(), 2 ) ) );
         Assert.True( int.Parse( none.Split( '\n' )[0] ) > 2, none );
         Assert.Equal( "2", manual.Split( '\n' )[0].Trim() );
      }

      [Fact]
      public void PruningWithoutAnAlgorithmIsRefused() {
         Capsule iris = Iris();
         // Auto pruning with no pruning algorithm fails when the tree is created.
         Assert.Throws<ExceptionIncorectPruningParameters>( () => project.Create( InTree( iris, InTreeConfig.PRUNING_AUTO, null, 2 ) ) );

         Capsule grown = project.Create( Dt( iris ) );
         ConfigBase validator = project.GetConfiguration( "DTValidator" );
         validator.Inputs.Bind( "Test dataset", iris, "Test dataset" );
         validator.Inputs.Bind( "Train dataset", grown, "Output train dataset" );
         validator.Inputs.Bind( "Decision tree", grown, "Decision tree" );
         // The validator fails the same way on a tree grown by Dt, which sets no pruning.
         Assert.Throws<ExceptionIncorectPruningParameters>( () => project.Create( validator ) );
      }

      [Fact]
      public void ClassifyFallsBackToTheRootAndVerifyChecksTheFeatures() {
         // The sixth instance, "?,y", is kept out of training and becomes the whole test set. Its
         // only feature is missing.
         IDataTable table = TestData.Load( project, "a,x\na,x\na,x\nb,y\nb,y\n?,y\n" );
         IDataTable test = table.Select( new List<int> { 5 } );
         Capsule pair = TestData.Pair( project, table.Select( new List<int> { 0, 1, 2, 3, 4 } ), test );
         IClassifier tree = null;
         TestData.Output( () => tree = ( IClassifier )project.Create( InTree( pair, InTreeConfig.PRUNING_NONE, null, 0 ) ).GetOutput( "Classifier" ) );

         IVectorEnumerator predicted = tree.Classify( test ).FeatureEnumerator();
         predicted.GoToInstance( 0 );
         // The missing value cannot follow any branch, so the root's majority class is predicted:
         // x, coded 0, which has three of the five training instances.
         Assert.Equal( 0f, predicted.Vector[0] );
         Assert.True( tree.VerifyTestData( test ) );
         // This table has three columns against the tree's two, so verification fails.
         Assert.False( tree.VerifyTestData( TestData.Load( project, "a,b,x\n" ) ) );
      }

      [Fact]
      public void StoppingCriteriaStopBySizePurityAndTheirCommittee() {
         // Five instances, four of them x, so the node is 0.8 pure.
         IDataTable table = TestData.Load( project, "1,x\n2,x\n3,x\n4,x\n5,y\n" );
         bool terminate = false;
         List<INodeTest> tests = new BinaryTestGenerator().Generate( table, ref terminate );
         // A 5-instance node stops under a minimum of 6 but not under a minimum of 5. Likewise,
         // purity 0.8 meets the 0.8 limit but not 0.9.
         Assert.True( new MinNodeSizeSC( 6 ).Stop( table, tests, ref terminate ) );
         Assert.False( new MinNodeSizeSC( 5 ).Stop( table, tests, ref terminate ) );
         Assert.True( new NodePuritySC( 0.8 ).Stop( table, tests, ref terminate ) );
         Assert.False( new NodePuritySC( 0.9 ).Stop( table, tests, ref terminate ) );
         List<IStoppingCriterion> criteria = new List<IStoppingCriterion> { new MinNodeSizeSC( 6 ), new NodePuritySC( 0.9 ) };
         // AND needs every criterion to stop, so it fails while purity 0.9 does not stop. OR needs
         // just one, and size 6 stops.
         Assert.False( new CommitteeSC( criteria, CommitteeSC.OP_AND ).Stop( table, tests, ref terminate ) );
         Assert.True( new CommitteeSC( criteria, CommitteeSC.OP_OR ).Stop( table, tests, ref terminate ) );
         criteria[1] = new NodePuritySC( 0.8 );
         // With both criteria now stopping, AND stops too.
         Assert.True( new CommitteeSC( criteria, CommitteeSC.OP_AND ).Stop( table, tests, ref terminate ) );
      }

      [Fact]
      public void GiniAndInfoGainRateASplitAsWorkedOutByHand() {
         // The missing value joins the larger branch: a: x, x, y, y and b: y. Parent gini 0.48,
         // children 0.5 and 0 weighted 0.8 and 0.2. Parent info H(0.4, 0.6) = 0.9710, children
         // 1 and 0 bits; split info H(0.8, 0.2) = 0.7219.
         IDataTable table = TestData.Load( project, "a,x\na,x\na,y\nb,y\n?,y\n" );
         bool terminate = false;
         List<INodeTest> tests = new BinaryTestGenerator().Generate( table, ref terminate );
         Assert.Equal( 2, tests.Count );
         // Gini gain is 0.48 − 0.8·0.5 = 0.08. Information gain is 0.9710 − 0.8·1 = 0.1710. The
         // ratio 0.1710 / 0.7219 gives 0.2368.
         Assert.Equal( 0.08, new Gini().RateTest( tests[0], table, ref terminate ), 4 );
         Assert.Equal( 0.1710, new InfoGainNTS( false ).RateTest( tests[0], table, ref terminate ), 4 );
         Assert.Equal( 0.2368, new InfoGainNTS( true ).RateTest( tests[0], table, ref terminate ), 4 );
      }

      [Fact]
      public void Pruning2TableLeavesTheTreeAndTheBestMeanIsSelected() {
         Capsule iris = Iris();
         DecisionTree tree = ( DecisionTree )project.Create( Dt( iris ) ).GetOutput( "Decision tree" );
         int leaves = tree.CountNodes( true );
         IDataTable table = ( IDataTable )iris.GetOutput( "Test dataset" );
         bool terminate = false;
         // Building the table must leave the tree intact, so its leaf count is checked again
         // afterwards.
         Pruning2Table built = ( Pruning2Table )new Pruning2().BuildPruningTable( tree, table, table, ref terminate );
         Assert.Equal( leaves, tree.CountNodes( true ) );
         // Accuracies are keyed by leaf count, from a single leaf up to the full tree.
         Assert.Equal( new[] { 1, leaves }, new[] { built.Accuracies.Keys[0], built.Accuracies.Keys[built.Accuracies.Count - 1] } );
         Assert.True( built.Accuracies[leaves] > built.Accuracies[1] );

         Pruning2Table first = new Pruning2Table(), second = new Pruning2Table();
         first.Accuracies.Add( 1, 0.5 );
         first.Accuracies.Add( 3, 0.9 );
         first.Accuracies.Add( 5, 0.8 );
         second.Accuracies.Add( 1, 0.5 );
         second.Accuracies.Add( 4, 0.7 );
         second.Accuracies.Add( 6, 0.7 );
         // Means: 1 leaf 0.5, 3 leaves 0.7, 4 leaves 0.8, 5 leaves 0.75, 6 leaves 0.75.
         IPruningConfiguration best = new Pruning2().SelectOptimalConfiguration( new List<IPruningTable> { first, second }, ref terminate );
         Assert.Equal( 4, ( ( Pruning2Config )best ).NodeCount );
      }
   }
}
