/*
 * Loads a comma-separated text file into a DataTable. Lines are split and trimmed, and blank lines
 * are skipped. A feature column is continuous when every cell parses as a float or is "?". Other
 * columns are coded as the position of each value in first-appearance order. The last column is
 * always coded this way and becomes the target, while staying at the end of each row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Brivodex {
   #region Config

   public class DataLoaderConfig : IConfiguration, ICloneable {
      string inputFileName;

      public string InputFileName {
         get {
            return inputFileName;
         }
         set {
            inputFileName = value;
         }
      }

      public void Configure( ConfigBuilder confBuilder ) {
         confBuilder.DeclareOutput( "Dataset", "Dataset", typeof( IDataTable ) );
      }

      public object Clone() {
         DataLoaderConfig cfg = new DataLoaderConfig();
         cfg.InputFileName = InputFileName;
         return cfg;
      }
   }
   #endregion
   #region Machine

   /// <summary>
   /// Reads a table: an instance a line, values separated by commas, the class last, ? for a
   /// missing value. A feature column of numbers is continuous, any other is nominal.
   /// </summary>
   [MachineAttribute( "GM data loader", typeof( DataLoaderConfig ) )]
   public class DataLoader : IMachine, IBrivodex {
      IMachineBase machineBase;
      DataTable dataset;

      public void SetMachineBase( IMachineBase mb ) {
         machineBase = mb;
      }

      public DataTable Dataset {
         get {
            return dataset;
         }
      }

      public void Run( ref bool shouldTerminate ) {
         string[] lines = File.ReadAllLines( ( ( DataLoaderConfig )machineBase.ConfBase.Configuration ).InputFileName );
         List<string[]> cells = new List<string[]>();
         for (int n = 0; n < lines.Length; n++) {
            if (lines[n].Trim().Length == 0)
               continue;
            string[] line = Array.ConvertAll( lines[n].Split( ',' ), s => s.Trim() );
            // Every line must hold as many values as the first kept line; the reported line number
            // counts blank lines too.
            if (cells.Count > 0 && line.Length != cells[0].Length)
               throw new FormatException( "Line " + ( n + 1 ) + " holds " + line.Length + " values, not " + cells[0].Length );
            cells.Add( line );
         }

         // An empty or all-blank file leaves cells empty, and this access then throws.
         int columns = cells[0].Length;
         List<float[]> rows = cells.ConvertAll( line => new float[columns] );
         List<IFeature> features = new List<IFeature>();
         for (int c = 0; c < columns; c++) {
            // The last column is never continuous, so numeric class labels are still coded:
            // "1","2","1" become 0,1,0. Parsing uses the invariant culture, so "3.5" reads the
            // same under any locale.
            bool continuous = c < columns - 1 && cells.TrueForAll( line => line[c] == "?"
               || float.TryParse( line[c], NumberStyles.Float, CultureInfo.InvariantCulture, out _ ) );
            List<string> values = new List<string>();
            for (int r = 0; r < cells.Count; r++) {
               string cell = cells[r][c];
               if (cell == "?")
                  rows[r][c] = float.NaN;
               else if (continuous)
                  rows[r][c] = float.Parse( cell, CultureInfo.InvariantCulture );
               else {
                  if (!values.Contains( cell ))
                     values.Add( cell );
                  // Codes follow first appearance: "red","blue","red" become 0,1,0.
                  rows[r][c] = values.IndexOf( cell );
               }
            }
            // A continuous column ends with an empty value list, so its Feature reports zero
            // values.
            features.Add( new Feature( values ) );
         }

         IFeature targetInfo = features[columns - 1];
         // The target is dropped from the feature list but stays as the last element of each row,
         // which is where DataTable reads targets from.
         features.RemoveAt( columns - 1 );
         // An identity index makes the table a view over all rows.
         int[] index = new int[rows.Count];
         for (int i = 0; i < index.Length; i++)
            index[i] = i;
         dataset = new DataTable( rows, features, targetInfo, index );
      }
   }
   #endregion
}
