/*
 * Learns a decision tree. DTConfig carries pluggable strategies (test generator, test selector,
 * stopping criterion, target selector) and optional pruning. DT.Run reads the train dataset and
 * grows the tree recursively, calling these strategies at each node. It wraps the result in a
 * DecisionTree and, with UsePruning, hands it to the pruning object. Configure declares the train
 * input, which must be both IDataTable and ITargets, and two outputs read from DT's properties.
 */
using System;
using System.Collections.Generic;

namespace Brivodex.InTrees {
   #region Config

   /// <summary>Settings of the DT machine: the tree-growing strategy objects and the pruning.</summary>
   public class DTConfig : IConfiguration, ICloneable {
      INodeTestGenerator nodeTestGenerator;
      INodeTestSelector nodeTestSelector;
      IStoppingCriterion stoppingCriterium;
      ITargetSelector targetSelector;
      bool usePruning = false;
      IPruning pruning = null;
      IPruningConfiguration pruningConfig = null;

      public INodeTestGenerator NodeTestGenerator {
         get {
            return nodeTestGenerator;
         }
         set {
            nodeTestGenerator = value;
         }
      }

      public INodeTestSelector NodeTestSelector {
         get {
            return nodeTestSelector;
         }
         set {
            nodeTestSelector = value;
         }
      }

      public IStoppingCriterion StoppingCriterium {
         get {
            return stoppingCriterium;
         }
         set {
            stoppingCriterium = value;
         }
      }

      public ITargetSelector TargetSelector {
         get {
            return targetSelector;
         }
         set {
            targetSelector = value;
         }
      }

      public bool UsePruning {
         get {
            return usePruning;
         }
         set {
            usePruning = value;
         }
      }

      public IPruning Pruning {
         get {
            return pruning;
         }
         set {
            pruning = value;
         }
      }

      public IPruningConfiguration PruningConfig {
         get {
            return pruningConfig;
         }
         set {
            pruningConfig = value;
         }
      }

      public void Configure( ConfigBuilder confBuilder ) {
         confBuilder.DeclareInput( "Train dataset", new Type[] { typeof( IDataTable ), typeof( ITargets ) } );
         confBuilder.DeclareOutput( "Decision tree", "DecisionTree", typeof( DecisionTree ) );
         confBuilder.DeclareOutput( "Output train dataset", "OutputTrainDataset", typeof( IDataTable ) );
      }

      /// <summary>Strategy and pruning objects are shared with the clone.</summary>
      public object Clone() {
         return MemberwiseClone();
      }
   }
   #endregion
   #region Machine

   /// <summary>Grows a decision tree on the train dataset and, with UsePruning, prunes it.</summary>
   [MachineAttribute( "DT", typeof( DTConfig ) )]
   public class DT : IMachine, IBrivodex {
      IMachineBase machineBase;
      DecisionTree decisionTree;
      IDataTable outputTrainDataset;

      public void SetMachineBase( IMachineBase mb ) {
         machineBase = mb;
      }

      public DecisionTree DecisionTree {
         get {
            return decisionTree;
         }
      }

      public IDataTable OutputTrainDataset {
         get {
            return outputTrainDataset;
         }
      }

      public void Run( ref bool shouldTerminate ) {
         DTConfig config = ( DTConfig )machineBase.ConfBase.Configuration;
         // The check runs before any input is read, so bad pruning settings fail before any
         // growing starts; without UsePruning, null pruning objects are allowed.
         if (config.UsePruning && ( config.Pruning == null || config.PruningConfig == null ))
            throw new ExceptionIncorectPruningParameters();
         // The same dataset is also exposed unchanged as "Output train dataset".
         outputTrainDataset = ( IDataTable )machineBase.GetInput( "Train dataset" );
         decisionTree = new DecisionTree( Grow( config, outputTrainDataset, ref shouldTerminate ) );
         // Pruning gets the dataset the tree was grown on.
         if (config.UsePruning)
            config.Pruning.Prune( decisionTree, outputTrainDataset, config.PruningConfig, ref shouldTerminate );
      }

      /// <summary>
      /// A leaf when the criterion stops or no test is selected, else a node split by the selected
      /// test; an empty child is a leaf with its parent's target.
      /// </summary>
      TreeNode<DTNode> Grow( DTConfig config, IDataTable dataTable, ref bool shouldTerminate ) {
         TreeNode<DTNode> node = new TreeNode<DTNode>( new DTNode() );
         // Every node gets a target, inner ones too. A walk that stops early at a missing value
         // still has an answer, and empty children can copy it.
         node.Data.Target = config.TargetSelector.SelectTarget( dataTable, ref shouldTerminate );
         // Tests are generated before the stopping check so the criterion can look at them, for
         // example to stop when none are left.
         List<INodeTest> nodeTests = config.NodeTestGenerator.Generate( dataTable, ref shouldTerminate );
         if (config.StoppingCriterium.Stop( dataTable, nodeTests, ref shouldTerminate ))
            return node;
         INodeTest nodeTest = config.NodeTestSelector.SelectTest( nodeTests, dataTable, ref shouldTerminate );
         if (nodeTest == null)
            return node;
         // IsLeaf defaults to true, and this is the only place it is cleared.
         node.Data.IsLeaf = false;
         node.Data.NodeTest = nodeTest;
         // Children are appended in SplitData order. That order must match the branch numbers the
         // test's Branch returns, because TreeWalking indexes Children by them.
         foreach (IDataTable child in nodeTest.SplitData( dataTable, ref shouldTerminate )) {
            // An empty subset is not grown further; it becomes a leaf carrying the parent's
            // target.
            if (child.InstanceCount > 0) {
               node.Children.Add( Grow( config, child, ref shouldTerminate ) );
            } else {
               node.Children.Add( new TreeNode<DTNode>( new DTNode() ) );
               node.Children[node.Children.Count - 1].Data.Target = node.Data.Target;
            }
         }
         return node;
      }
   }
   #endregion
}
