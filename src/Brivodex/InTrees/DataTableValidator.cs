using System;

namespace Brivodex.InTrees {
   #region Config

   /// <summary>
   /// Configuration for the validator that scores a tree on held-out data; it carries only the
   /// pruning algorithm.
   /// </summary>
   public class DTVConfig : IConfiguration, System.ICloneable {
      IPruning pruning = null;
      public IPruning Pruning {
         get {
            return pruning;
         }
         set {
            pruning = value;
         }
      }

      /// <summary>
      /// Configures configuration's inputs and outputs.
      /// </summary>
      /// <param name="confBuilder">Configuration's buider.</param>
      public void Configure( ConfigBuilder confBuilder ) {
         // Inputs
         confBuilder.DeclareInput( "Test dataset", new System.Type[] { typeof( IDataTable ), typeof( ITargets ) } );
         confBuilder.DeclareInput( "Train dataset", new System.Type[] { typeof( IDataTable ), typeof( ITargets ) } );
         confBuilder.DeclareInput( "Decision tree", new System.Type[] { typeof( DecisionTree ) } );

         // Outputs
         confBuilder.DeclareOutput( "Pruning table", "PruningTable", typeof( IPruningTable ) );
      }

      public object Clone() {
         DTVConfig cfg = new DTVConfig();
         // The pruning object is shared with the clone, not copied.
         cfg.Pruning = Pruning;
         return cfg;
      }
   }
   #endregion
   #region Machine

   [MachineAttribute( "DTValidator", typeof( DTVConfig ) )]
   public class DTValidator : IMachine, IBrivodex {
      private IMachineBase MachineBase;

      public void SetMachineBase( IMachineBase mb ) {
         MachineBase = mb;
      }

      IPruningTable pruningTable;

      public IPruningTable PruningTable {
         get {
            return pruningTable;
         }
      }
      /// <summary>
      /// Builds a pruning table for the input tree from the train and test datasets using the
      /// configured pruning algorithm.
      /// </summary>
      public void Run( ref bool shouldTerminate ) {

         IDataTable dtTest = MachineBase.GetInput("Test dataset") as IDataTable;
         IDataTable dtTrain = MachineBase.GetInput("Train dataset") as IDataTable;

         DecisionTree decisionTree = MachineBase.GetInput("Decision tree") as DecisionTree;

         DTVConfig config = (DTVConfig)MachineBase.ConfBase.Configuration;
         // A validator without a pruning algorithm cannot produce a table, so the run fails with
         // ExceptionIncorectPruningParameters.
         if (config.Pruning != null) {
            IPruning pruning = config.Pruning;
            pruningTable = pruning.BuildPruningTable(decisionTree, dtTrain, dtTest, ref shouldTerminate);
         } else {
            throw new ExceptionIncorectPruningParameters();
         }
      }
   }
   #endregion
}
