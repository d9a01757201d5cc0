using System;
using System.Collections.Generic;

namespace Brivodex.InTrees {
   /// <summary>A test that sends an instance down one branch of a node.</summary>
   public interface INodeTest {
      double TestRate { get; set; }

      /// <summary>One table a branch; an instance missing the tested value joins the largest.</summary>
      IDataTable[] SplitData( IDataTable dataTable, ref bool shouldTerminate );

      /// <summary>The branch of the instance, -1 when the tested value is missing.</summary>
      int Branch( float[] vector, bool[] missing );
   }

   /// <summary>Makes the tests that split a node's instances into at least two branches.</summary>
   public interface INodeTestGenerator {
      List<INodeTest> Generate( IDataTable dataTable, ref bool shouldTerminate );
   }

   public interface INodeTestSelector {
      INodeTest SelectTest( List<INodeTest> nodeTests, IDataTable dataTable, ref bool shouldTerminate );
      double RateTest( INodeTest nodeTest, IDataTable dataTable, ref bool shouldTerminate );
   }

   public interface IStoppingCriterion {
      bool Stop( IDataTable dataTable, ref bool shouldTerminate );
      bool Stop( IDataTable dataTable, List<INodeTest> nodeTests, ref bool shouldTerminate );
   }

   public interface ITargetSelector {
      int SelectTarget( IDataTable dataTable, ref bool shouldTerminate );
   }

   public interface IPruning {
      IPruningTable BuildPruningTable( DecisionTree decisionTree, IDataTable train, IDataTable test, ref bool shouldTerminate );
      IPruningConfiguration SelectOptimalConfiguration( List<IPruningTable> pruningTables, ref bool shouldTerminate );
      void Prune( DecisionTree decisionTree, IDataTable train, IPruningConfiguration pruningConfiguration, ref bool shouldTerminate );
   }

   public interface IPruningTable {
   }

   public interface IPruningConfiguration {
   }

   /// <summary>Orders node tests by their rate, highest first.</summary>
   public class NodeTestComparer : IComparer<INodeTest>, IBrivodex {
      public int Compare( INodeTest x, INodeTest y ) {
         return y.TestRate.CompareTo( x.TestRate );
      }
   }

   public class ExceptionIncorectPruningParameters : Exception {
      public ExceptionIncorectPruningParameters() : base( "Incorrect pruning parameters: the pruning algorithm or its configuration is missing" ) {
      }
   }

   public class ExceptionMissingTargetsInfo : Exception {
      public ExceptionMissingTargetsInfo() : base( "The data holds no target information" ) {
      }
   }
}
