/*
 * Cross-validates a learner by assembling configurations: a Repeater bound to the dataset capsule
 * gets a train/test distribution board in scheme 0 and the learner in scheme 1. The project then
 * creates and runs it, and CVTest reads back each pair's classifier and test data to score it.
 * CVTest fills scheme 1 of the configuration Repeater_CVConfig returns, so the learner is added
 * only after that call.
 */
using System;
using Brivodex.Query;

namespace Brivodex {
   /// <summary>Cross-validation helpers.</summary>
   public static class CITools {
      /// <summary>
      /// A Repeater on the dataset capsule's output, with a distribution board in scheme 0; scheme
      /// 1 is left for the work on each pair.
      /// </summary>
      public static ConfigBase Repeater_CVConfig( Project project, Capsule dataset, string inputName ) {
         ConfigBase repeaterConfig = project.GetConfiguration( "Repeater" );
         repeaterConfig.Inputs.Bind( inputName, dataset, "Dataset" );
         ConfigBase boardConfig = project.GetConfiguration( "TrainTest Distribution Board" );
         // Level 2 makes the binding step up two capsules from the board and read that capsule's
         // input named inputName, which is the dataset the repeater was bound to.
         boardConfig.Inputs.BindParentInput( "Dataset", 2, inputName );
         repeaterConfig.Subconfigurations[0].Subconfigurations.Add( 0, boardConfig );
         // Index 0 at level 0 reads an output of the scheme's own submachine in slot 0, the board,
         // and exposes it as the scheme's output.
         repeaterConfig.Subconfigurations[0].Outputs.Bind( "Distribution Board", 0, "Distribution Board" );
         ( ( RepeaterConfig )repeaterConfig.Configuration ).SynchronizeIO( repeaterConfig );
         return repeaterConfig;
      }

      /// <summary>
      /// Cross-validates the learner on the dataset: the accuracy of its "Classifier" on each test
      /// fold goes into the "Accuracy" series, which is printed and returned.
      /// </summary>
      public static Series CVTest( ConfigBase machineConfig, Project project, Capsule dataset, string inputName,
                                   int repetitions, int folds, int coexistingMachines ) {
         ConfigBase repeaterConfig = Repeater_CVConfig( project, dataset, inputName );
         RepeaterConfig config = ( RepeaterConfig )repeaterConfig.Configuration;
         config.Count = repetitions;
         config.CoexistingMachines = coexistingMachines;
         ( ( TTDistributionBoardConfig )repeaterConfig.Subconfigurations[0].Subconfigurations[0].Configuration ).Count = folds;
         // Level 1 makes the learner read its input from the capsule directly above it, under the
         // name "Training dataset".
         machineConfig.Inputs.BindParentInput( inputName, "Training dataset" );
         repeaterConfig.Subconfigurations[1].Subconfigurations.Add( 0, machineConfig );
         // Create runs everything on the calling thread and rethrows any failure, so every
         // submachine has run by the time it returns.
         Capsule repeater = project.Create( repeaterConfig );

         Series series = new Series();
         for (int i = 0; i < repetitions; i++) {
            for (int j = 0; j < folds; j++) {
               // The index assumes each repetition takes 2*folds+1 repeater submachines, with pair
               // j's work capsule at offset 2+2*j; with 10 folds, repetition 1 and pair 3, this
               // gives 21+2+6 = 29.
               Capsule work = repeater.Submachines[( 2 * folds + 1 ) * i + 2 + 2 * j];
               IClassifier classifier = ( IClassifier )work.Submachines[0].GetOutput( "Classifier" );
               IDataTable test = ( IDataTable )work.GetInput( "Test dataset" );
               if (!classifier.VerifyTestData( test ))
                  throw new InvalidOperationException( "The classifier cannot take test dataset " + j );
               IVectorEnumerator predicted = classifier.Classify( test ).FeatureEnumerator();
               IVectorEnumerator targets = ( ( ITargets )test ).Targets.FeatureEnumerator();
               // A FeatureEnumerator fills its vector only in GoToInstance, and for OneFeatureData
               // one call copies every value, so Vector[k] is instance k afterwards.
               predicted.GoToInstance( 0 );
               targets.GoToInstance( 0 );
               int correct = 0;
               for (int k = 0; k < test.InstanceCount; k++)
                  if (predicted.Vector[k] == targets.Vector[k])
                     correct++;
               // Casting before dividing keeps the fraction: 27 correct out of 30 gives 0.9 rather
               // than 0.
               series.Add( "Accuracy", ( double )correct / test.InstanceCount );
            }
         }
         Console.WriteLine( series.ToStringAllSeries() );
         return series;
      }
   }
}
