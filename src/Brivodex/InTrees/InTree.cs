using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Brivodex.InTrees {
   #region Config

   /// <summary>
   /// Settings for the InTree machine: the tree-growing strategy objects plus how pruning is
   /// chosen.
   /// </summary>
   public class InTreeConfig : IConfiguration, System.ICloneable {

      INodeTestGenerator nodeTestGenerator;
      INodeTestSelector nodeTestSelector;
      IStoppingCriterion stoppingCriterium;
      ITargetSelector targetSelector;

      IPruning pruning = null;
      IPruningConfiguration pruningConfig = null;

      /// <summary>
      /// Pruning modes: none, manual (use PruningConfig as given) or automatic (choose a pruning
      /// configuration by validation).
      /// </summary>
      public static byte PRUNING_NONE = 0;
      public static byte PRUNING_MANUAL = 1;
      public static byte PRUNING_AUTO = 2;

      /// <summary>
      /// Automatic pruning is the default, so Pruning must be set before Run unless the mode is
      /// changed.
      /// </summary>
      private byte pruningMode = PRUNING_AUTO;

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

      public byte PruningMode {
         get {
            return pruningMode;
         }
         set {
            pruningMode = value;
         }
      }

      /// <summary>
      /// Configures configuration's inputs and outputs.
      /// </summary>
      /// <param name="confBuilder">Configuration's buider.</param>
      public void Configure( ConfigBuilder confBuilder ) {
         // Inputs
         confBuilder.DeclareInput( "Dataset", new System.Type[] { typeof( IDataTable ), typeof( ITargets ) } );

         // Outputs
         confBuilder.DeclareOutput( "Classifier", null, typeof( IClassifier ) );
      }

      /// <summary>
      /// Clone copies references; strategy and pruning objects are shared between the original and
      /// the clone.
      /// </summary>
      public object Clone() {
         InTreeConfig cfg = new InTreeConfig();
         cfg.Pruning = this.Pruning;
         cfg.NodeTestGenerator = this.NodeTestGenerator;
         cfg.NodeTestSelector = this.NodeTestSelector;
         cfg.PruningConfig = this.PruningConfig;
         cfg.StoppingCriterium = this.StoppingCriterium;
         cfg.TargetSelector = this.TargetSelector;
         cfg.PruningMode = this.PruningMode;
         return cfg;
      }
   }
   #endregion
   #region Machine

   /// <summary>
   /// InTree machine.
   /// </summary>
   /// 
   [MachineAttribute( "INTREE", typeof( InTreeConfig ) )]
   public class InTree : IMachine, IClassifier, IOutput, IBrivodex {
      private IMachineBase machineBase;

      IFeature targetsInfo;

      DecisionTree decisionTree;


      public void SetMachineBase( IMachineBase mb ) {
         machineBase = mb;
      }

      #region IMachine Members
      public IFeature TargetsInfo {
         get {
            return targetsInfo;
         }
      }

      /// <summary>
      /// In automatic mode, grows unpruned trees on repeated train/test splits, validates each, and
      /// lets the pruning algorithm pick a configuration; then grows the final tree on the whole
      /// dataset.
      /// </summary>
      public void Run( ref bool shouldTerminate ) {


         IPruningConfiguration pruningConfiguration = null;

         // get dataset
         IDataTable dataTable = machineBase.GetInput( "Dataset" ) as IDataTable;

         // set the targets of the dataset
         targetsInfo = ((ITargets)dataTable).Targets.FeatureInfo;

         // read the configuration of the machine
         InTreeConfig config = ( InTreeConfig )machineBase.ConfBase.Configuration;

         // if the automatic pruning alghoritm is set in InTree machine
         if (config.PruningMode == InTreeConfig.PRUNING_AUTO) {
            // if no algorithm has specified, eception should be thrown!!!
            if (config.Pruning == null) {
               // Automatic mode needs a pruning algorithm both to validate trees and to select the
               // final configuration.
               throw new ExceptionIncorectPruningParameters();
            }

            // user defined parameters of the multiple melting machine

            // number of coexisting machines and repetitions of one TT Dataset Board inside another
            int repeatOuterCount = 1;
            // Ten train/test splits inside one outer repetition, giving ten tree-and-validator
            // pairs.
            int repeatInnerCount = 10;

            // repeater folder.
            ConfigBase repeaterConfig = machineBase.Project.GetConfiguration( "Repeater" );

            // TTDistributionBoard configuration
            ConfigBase ttDistributionBoardConfig = machineBase.Project.GetConfiguration("TrainTest Distribution Board");
            TTDistributionBoardConfig tcdbConfig = (TTDistributionBoardConfig)ttDistributionBoardConfig.Configuration;
            // The distribution board produces as many splits as the inner repeat count.
            tcdbConfig.Count = repeatInnerCount;

            // input data binding
            ttDistributionBoardConfig.Inputs.BindParentInput( "Dataset", 2, "Dataset" );

            // bind the outer Repeater
            repeaterConfig.Subconfigurations[0].Outputs.Bind( "Distribution Board", 0, "Distribution Board" );

            // make next level of submachines subconfigurations for outer repeater --> First RECURSION (I)
            repeaterConfig.Subconfigurations[0].Subconfigurations.Add( 0, ttDistributionBoardConfig );

            // now that we have created all the needed submachines and their connections, and their configurations
            // we should configure Repeater to distribute incoming and outcoming data
            ((RepeaterConfig)repeaterConfig.Configuration).SynchronizeIO( repeaterConfig );

            // this should be executed after everything is clear

            ((RepeaterConfig)repeaterConfig.Configuration).CoexistingMachines = repeatOuterCount * repeatInnerCount;
            ((RepeaterConfig)repeaterConfig.Configuration).Count = repeatOuterCount;

            // define InTree constructor
            ConfigBase inTreeConfig = machineBase.Project.GetConfiguration( "DT" );
            DTConfig inTB = ( DTConfig )inTreeConfig.Configuration ;
            inTB.StoppingCriterium = config.StoppingCriterium;
            inTB.TargetSelector = config.TargetSelector;
            inTB.NodeTestGenerator = config.NodeTestGenerator;
            inTB.NodeTestSelector = config.NodeTestSelector;
            // Validation trees are grown unpruned so the validator can evaluate every pruning
            // level on the full tree.
            inTB.UsePruning = false;
            inTB.Pruning = null;
            inTB.PruningConfig = null;

            // input connections of the InTree #1
            inTreeConfig.Inputs.BindParentInput("Train dataset", "Training dataset");

            // make next level of submachines subconfigurations for inner repeater - First RECURSION (II)
            
            // a) INTREE assigned to IOs of distribution board
            repeaterConfig.Subconfigurations[1].Subconfigurations.Add( 0, inTreeConfig );

            // b) DTValidator assigned to other IOs of the distribution board
            ConfigBase dtValidatorConfig = machineBase.Project.GetConfiguration("DTValidator");

            // DataTableValidator inputs
            dtValidatorConfig.Inputs.BindParentInput("Test dataset", "Test dataset");
            // The validator takes the tree and the training split from sibling 0, the tree builder
            // in the same group.
            dtValidatorConfig.Inputs.BindSiblingConfig("Decision tree", 0, "Decision tree");
            dtValidatorConfig.Inputs.BindSiblingConfig("Train dataset", 0, "Output train dataset");

            repeaterConfig.Subconfigurations[1].Subconfigurations.Add( 1, dtValidatorConfig );

            ((DTVConfig)dtValidatorConfig.Configuration).Pruning = config.Pruning;

            // Run melting submachines

            machineBase.Submachines.Count = 1;
            machineBase.Submachines.Create(0, repeaterConfig); // (I) and (II) --> RECURSION: Repeater(I), Repeater(II), Distribution Board, #(repeatInnerCount) * InTree & DTValidator pairs 
            
            // wait for all machines to complete!
            machineBase.Submachines.WaitAll();

            // collect results
            List<IPruningTable> pt = new List<IPruningTable>();
            for (int i = 0; i < repeatOuterCount; i++) {
               for (int j = 0; j < repeatInnerCount; j++) {
                  
                  // calculate 
                  int V = (2 * repeatInnerCount + 1) * i + 2 + 2 * j; // 2 == [processIndex == 1] --> currently processing on index 1

                  DTValidator dtValidator = ( DTValidator )machineBase.Submachines[0].Submachines[V].Submachines[1].Machine;
                  
                  pt.Add(dtValidator.PruningTable);
               }
            }

            // call SelectOptimalConfiguration to determine final pruning configuration
            pruningConfiguration = config.Pruning.SelectOptimalConfiguration(pt, ref shouldTerminate);
         } else if (config.PruningMode == InTreeConfig.PRUNING_MANUAL) {
            // In manual mode the user's configuration is used directly; in none mode it stays
            // null.
            pruningConfiguration = config.PruningConfig;
         }

         // at the end build inTree with dataset and (possibly null) pruning configuration

         ConfigBase inTreeConfig2 = machineBase.Project.GetConfiguration( "DT");
         DTConfig c = ( DTConfig )inTreeConfig2.Configuration;
         c.NodeTestGenerator = config.NodeTestGenerator;
         c.NodeTestSelector = config.NodeTestSelector;
         c.StoppingCriterium = config.StoppingCriterium;
         c.TargetSelector = config.TargetSelector;
         c.Pruning = config.Pruning;
         c.PruningConfig = pruningConfiguration;
         
         // Pruning is enabled for both manual and automatic modes.
         c.UsePruning = (config.PruningMode == InTreeConfig.PRUNING_NONE) ? false : true;

         inTreeConfig2.Inputs.BindParentInput("Train dataset", "Dataset");

         // remove all previously added submachines
         machineBase.Submachines.RemoveAll();

         machineBase.Submachines.Count = 1;
         machineBase.Submachines.Create(0, inTreeConfig2);
         machineBase.Submachines.WaitAll();

         decisionTree = ( DecisionTree )machineBase.Submachines[0].GetOutput( "Decision tree" );
         Console.WriteLine( decisionTree.CountNodes( true ) );
         Console.Write( "*" );
      }

      /// <summary>
      /// Classifies each instance by walking the tree; if the walk stops at an inner node, the
      /// root's target is used instead.
      /// </summary>
      public IOneFeatureData Classify(IDataSet dataSetToClassify) {
          IDataTable dataTable = machineBase.GetInput("Dataset") as IDataTable;
          IOneFeatureData targets = ((ITargets)dataTable).Targets;
          
          IOneFeatureDataBuilder builder = targets.CopyStructure( dataSetToClassify.InstanceCount );

          // Traverse the tree for each instance
          IVectorEnumerator instanceEnumToClassify = dataSetToClassify.InstanceEnumerator();

          for (int i = 0; i < dataSetToClassify.InstanceCount; i++) {
              instanceEnumToClassify.GoToInstance(i); // set enum to required instance

              DTNode returnedTargetNode = decisionTree.TreeWalking(instanceEnumToClassify.Vector, instanceEnumToClassify.Missing);
              if (returnedTargetNode.IsLeaf)
                  builder.AddValue(returnedTargetNode.Target);
              else
                  builder.AddValue(decisionTree.Root.Data.Target);
          }

          return (IOneFeatureData)builder.Build();
      }

      public bool VerifyTestData(IDataSet d) {
          // Get the dataTable that contains training data.
          IDataTable dataTable = machineBase.GetInput("Dataset") as IDataTable;
          // A missing training table counts as zero features, so any table-typed test set then
          // fails unless it also has none.
          int numberOfFeaturesInTrain = dataTable != null ? dataTable.FeaturesInfo.Count : 0;
          
          // Only data tables can be verified; other data sets are rejected.
          IDataTable test = d as IDataTable;
          if (test != null)
              return test.FeaturesInfo.Count == numberOfFeaturesInTrain;
          else
              return false;
      }

      #endregion
   }

   #endregion
}
