using System;
using System.Collections.Generic;

namespace Brivodex {
   /// <summary>Collects the declarations of a configuration while it is configured.</summary>
   public class ConfigBuilder {
      ConfigBase confBase;

      internal ConfigBuilder( ConfigBase confBase ) {
         this.confBase = confBase;
      }

      /// <summary>An input whose value must have all the given types.</summary>
      public void DeclareInput( string name, Type[] types ) {
         confBase.inputTypes[name] = types;
      }

      /// <summary>An output read from the machine's property, or the machine itself when it is null.</summary>
      public void DeclareOutput( string name, string propertyName, Type type ) {
         confBase.outputProperties[name] = propertyName;
      }

      /// <summary>Adds an empty scheme subconfiguration.</summary>
      public void DeclareScheme( int index ) {
         confBase.Subconfigurations.Add( index, new ConfigBase( null, null ) );
      }
   }

   /// <summary>
   /// Which machine to make, its settings, bindings and subconfigurations; a null machine type is a
   /// scheme, whose capsule creates its subconfigurations.
   /// </summary>
   public class ConfigBase {
      Type machineType;
      IConfiguration configuration;
      Bindings inputs = new Bindings();
      Bindings outputs = new Bindings();
      SortedList<int, ConfigBase> subconfigurations = new SortedList<int, ConfigBase>();
      internal Dictionary<string, Type[]> inputTypes = new Dictionary<string, Type[]>();
      internal Dictionary<string, string> outputProperties = new Dictionary<string, string>();

      public ConfigBase( Type machineType, IConfiguration configuration ) {
         this.machineType = machineType;
         this.configuration = configuration;
         if (configuration != null)
            configuration.Configure( new ConfigBuilder( this ) );
      }

      public Type MachineType {
         get {
            return machineType;
         }
      }

      public IConfiguration Configuration {
         get {
            return configuration;
         }
      }

      public Bindings Inputs {
         get {
            return inputs;
         }
      }

      public Bindings Outputs {
         get {
            return outputs;
         }
      }

      public SortedList<int, ConfigBase> Subconfigurations {
         get {
            return subconfigurations;
         }
      }

      /// <summary>A deep copy that does not run Configure again.</summary>
      public ConfigBase Clone() {
         ConfigBase cfg = new ConfigBase( machineType, null );
         if (configuration != null)
            cfg.configuration = ( IConfiguration )( ( ICloneable )configuration ).Clone();
         cfg.inputs = inputs.Clone();
         cfg.outputs = outputs.Clone();
         cfg.inputTypes = new Dictionary<string, Type[]>( inputTypes );
         cfg.outputProperties = new Dictionary<string, string>( outputProperties );
         foreach (KeyValuePair<int, ConfigBase> sub in subconfigurations)
            cfg.subconfigurations.Add( sub.Key, sub.Value.Clone() );
         return cfg;
      }
   }

   /// <summary>
   /// Where values come from: an input of a capsule some levels up, an output of a submachine
   /// (Index; Level 1 for a sibling, 0 for an own one) or an output of a given capsule.
   /// </summary>
   internal class Binding {
      internal int Level;
      internal int Index = -1;
      internal Capsule Capsule;
      internal string Name;
   }

   public class Bindings {
      internal Dictionary<string, Binding> all = new Dictionary<string, Binding>();

      public void BindParentInput( string name, string parentInput ) {
         BindParentInput( name, 1, parentInput );
      }

      public void BindParentInput( string name, int level, string parentInput ) {
         all[name] = new Binding { Level = level, Name = parentInput };
      }

      public void BindSiblingConfig( string name, int index, string output ) {
         all[name] = new Binding { Level = 1, Index = index, Name = output };
      }

      public void Bind( string name, int index, string output ) {
         all[name] = new Binding { Index = index, Name = output };
      }

      public void Bind( string name, Capsule capsule, string output ) {
         all[name] = new Binding { Capsule = capsule, Name = output };
      }

      internal Bindings Clone() {
         Bindings bindings = new Bindings();
         bindings.all = new Dictionary<string, Binding>( all );
         return bindings;
      }

      internal object Resolve( string name, Capsule capsule ) {
         Binding binding;
         if (!all.TryGetValue( name, out binding ))
            throw new InvalidOperationException( "'" + name + "' is not bound" );
         if (binding.Capsule != null)
            return binding.Capsule.GetOutput( binding.Name );
         for (int i = 0; i < binding.Level; i++)
            capsule = capsule.Parent;
         if (binding.Index >= 0)
            return capsule.Submachines[binding.Index].GetOutput( binding.Name );
         return capsule.GetInput( binding.Name );
      }
   }
}
