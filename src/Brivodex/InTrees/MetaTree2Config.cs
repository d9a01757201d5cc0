/*
 * Declares a configuration with one "Dataset" input, typed as IDataTable and ITargets, and one
 * "Classifier" output of type IClassifier, declared with "ClassSubmachine".
 */
using System;
using System.Xml.Serialization;

namespace Brivodex.InTrees {
   public class MetaTree2Config : IConfiguration, System.ICloneable {
      /// <summary>
      /// Configures configuration's inputs and outputs.
      /// </summary>
      /// <param name="confBuilder">Configuration's buider.</param>
      public void Configure( ConfigBuilder confBuilder ) {
         // Inputs
         confBuilder.DeclareInput( "Dataset", new System.Type[] { typeof( IDataTable ), typeof( ITargets ) } );

         // Outputs
         confBuilder.DeclareOutput( "Classifier", "ClassSubmachine", typeof( IClassifier ) );
      }

      /// <summary>
      /// The class holds no fields, so a new default instance is an equivalent copy.
      /// </summary>
      public object Clone() {
         return new MetaTree2Config();
      }
   }
}
