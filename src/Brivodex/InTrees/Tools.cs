using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Brivodex.InTrees {
   internal class Tools {
      /// <summary>
      /// Finds the most used Target in the test dataset
      /// </summary>
      /// <param name="dataTable"></param>
      /// <returns></returns>
      public static string MostCommonTarget( IDataTable dataTable ) {
         IOneFeatureData targets = ( (ITargets)dataTable ).Targets;
         int[] targetStatistics = targets.FeatureStatistics.counts;
         int mostCommonTarget = 0;
         for (int i = 0; i < targetStatistics.Length; i++) {
            // Strictly greater keeps the first index on ties, so equal counts favour the lower
            // class index.
            if (targetStatistics[i] > targetStatistics[mostCommonTarget])
               mostCommonTarget = i;
         }

         return targets.FeatureInfo.Value( mostCommonTarget );
      }

      /// <summary>
      /// Determines the class that is most prevalent in "dataTable", and returns an index of the
      /// column in the training set which contains the instances of the most common class. 
      /// </summary>
      /// <param name="dataTable">Training dataset.</param>
      /// <param name="shouldTerminate">Thread safe object.</param>
      /// <returns>Return an index of the class that is most prevalent in dataTable.</returns>
      public static int MajorityClass(IDataTable dataTable, ref bool shouldTerminate) { //u case prekida, vraca -1 !!
         // Returns -1 when termination is requested during counting or comparison.
         int mostPrevalentClass = -1;

         IOneFeatureData targets = ((ITargets)dataTable).Targets;

         IFeature targetsInfo = targets.FeatureInfo;

         // -> If the dataTable does not have its features set, an appropriate exception should be thrown.
         if (targetsInfo == null) {
            throw new ExceptionMissingTargetsInfo();
         }

         IVectorEnumerator targetsEnum = targets.FeatureEnumerator();
         float[] vectorTargets = targetsEnum.Vector;
         // Positions the enumerator on instance 0 before reading its vector of targets.
         targetsEnum.GoToInstance(0); // inicijalizuje se da vektor targetsEnum pokazuje na prvu instancu (nulta)

         int NoOfClasses = targetsInfo.NrValues;
         double[] classCounts = new double[NoOfClasses];

         // Count the number of instances of each class in the table
         for (int i = 0; i < vectorTargets.Length && !shouldTerminate; i++) {
            // Target values are used as class indices, so each must lie in 0 to NrValues-1.
            classCounts[(int)vectorTargets[i]]++;
         }

         //  Find the class with the largest frequency
         mostPrevalentClass = 0;
         // Strictly greater keeps the lowest index on ties.
         for (int i = 1; i < NoOfClasses && !shouldTerminate; i++) {
            if (classCounts[i] > classCounts[mostPrevalentClass]) {
               mostPrevalentClass = i;
            }
         }

         if (shouldTerminate) mostPrevalentClass = -1;

         return mostPrevalentClass;
      }

      /// <summary>
      /// Calculates the Info value for a sub-space, from the counts of the targets in it.
      /// </summary>
      /// <param name="counts">Number of instances with one class in the sub-space.</param>
      /// <returns>Returns the info value of the sub-space.</returns>
      public static double Info( int[] counts ) {
         int numberOfInstances = 0;
         foreach (int numberOfInstancesWithOneClass in counts) {
            numberOfInstances += numberOfInstancesWithOneClass;
         }

         return Info( counts, numberOfInstances );
      }

      // counts.length - number of calsses
      public static double Info( int[] counts, int totalCount ) {

         double[] probWeights = new double[counts.Length];

         for (int i = 0; i < counts.Length; i++) {
            // counts[i] - number of instanced with i-th class
            probWeights[i] = (double)counts[i] / (double)totalCount;
         }
         // Info calculated with entropy function with probWeights which is the i-th probabilty
         return Entropy( probWeights );
      }

      /// <summary>
      /// Returns the Information value of a space divided by some node tests. This is all calculated from
      /// the counts provided in countsList.
      /// </summary>
      /// <param name="countsList">Array containg multiple subspace classes counts. Obtain this by calling
      /// NodeTest.SplitTable method</param>
      /// <returns>Returns the info value of the split</returns>
      public static double Info( List<int[]> countsList ) {
         // First pass sums each subspace; the second weights each subspace's info by its share,
         // e.g. subspaces of 3 and 1 instances get weights 0.75 and 0.25.
         int[] countsTotal = new int[countsList.Count];
         int total = 0;
         int i = 0;
         foreach (int[] counts in countsList) {
            countsTotal[i] = 0;
            foreach (int count in counts)
               countsTotal[i] += count;
            total += countsTotal[i];
            i++;
         }

         double infoTotal = 0;
         i = 0;
         foreach (int[] counts in countsList) {
            infoTotal += (double)countsTotal[i] / (double)total * Info( counts, countsTotal[i] );
            i++;
         }

         return infoTotal;
      }


      /// <summary>
      /// Calculates the base 2 entropy of the given probabilities.
      /// </summary>
      /// <param name="d">Probabilities.</param>
      /// <returns>Returns the entropy.</returns>
      public static double Entropy( double[] d ) {
         double entropy = 0;
         foreach (double probability in d) {
            // Zero probabilities are skipped, taking 0·log 0 as 0; probabilities 0.5 and 0.5 give
            // entropy 1.
            if (probability > 0)
               entropy += -probability * Math.Log( probability, 2.0 ); // Maybe in the future, we'd like to change the logarithm base.
         }
         return entropy;
      }
   }
}
