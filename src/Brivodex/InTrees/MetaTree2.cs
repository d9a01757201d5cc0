/*
 * Builds an INTREE configuration from the project, fills in fixed tree components and runs it as
 * the only submachine. The Classifier that submachine outputs is exposed as ClassSubmachine.
 * Subclasses pass their own test generator and selector through the protected constructor.
 */
using System;
using Brivodex.InTrees.Implements;

namespace Brivodex.InTrees {
   /// <summary>
   /// Runs an INTREE on its dataset with multi-split tests, gain ratio, the natural stopping
   /// criterion and automatically validated Pruning2.
   /// </summary>
   [MachineAttribute( "META TREE2", typeof( MetaTree2Config ) )]
   public class MetaTree2 : IMachine, IBrivodex {
      IMachineBase machineBase;
      INodeTestGenerator nodeTestGenerator;
      INodeTestSelector nodeTestSelector;
      IClassifier classSubmachine;

      public MetaTree2() : this( new MultiSplitTestGenerator(), new InfoGainNTS( true ) ) {
      }

      protected MetaTree2( INodeTestGenerator nodeTestGenerator, INodeTestSelector nodeTestSelector ) {
         this.nodeTestGenerator = nodeTestGenerator;
         this.nodeTestSelector = nodeTestSelector;
      }

      public void SetMachineBase( IMachineBase mb ) {
         machineBase = mb;
      }

      public IClassifier ClassSubmachine {
         get {
            return classSubmachine;
         }
      }

      public void Run( ref bool shouldTerminate ) {
         // SetMachineBase must be called before Run, because every step here goes through
         // machineBase.
         ConfigBase treeConfig = machineBase.Project.GetConfiguration( "INTREE" );
         InTreeConfig config = ( InTreeConfig )treeConfig.Configuration;
         config.NodeTestGenerator = nodeTestGenerator;
         config.NodeTestSelector = nodeTestSelector;
         config.StoppingCriterium = new NaturalStoppingCriterium();
         config.TargetSelector = new TargetSelector();
         config.Pruning = new Pruning2();
         config.PruningMode = InTreeConfig.PRUNING_AUTO;
         // The tree reads its Dataset from this machine's Dataset input.
         treeConfig.Inputs.BindParentInput( "Dataset", "Dataset" );

         machineBase.Submachines.Count = 1;
         machineBase.Submachines.Create( 0, treeConfig );
         // WaitAll lets the tree finish before its Classifier output is read. ClassSubmachine
         // stays null until Run ends.
         machineBase.Submachines.WaitAll();
         classSubmachine = ( IClassifier )machineBase.Submachines[0].GetOutput( "Classifier" );
      }
   }
}
