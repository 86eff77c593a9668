/*
 * Holds the settings a Perceptron takes in Initialize or SetProperties, and the record that
 * PerceptronWriter serializes to XML and PerceptronReader reads back. The Initialize overloads
 * that take properties copy Bias, MaxIterations, Treshold, CalcFunction and ActivationFunction,
 * while SetProperties also copies FireWhen.
 */
using System;

namespace QuadaNia.AI
{
    public struct PerceptronProperties
    {
        public CalculationFunction CalcFunction;
        public ActivationFunction ActivationFunction;
        /// <summary>
        /// Internal, so code outside the assembly cannot set it, and it keeps its default,
        /// GreaterThanTreshold.
        /// </summary>
        internal FiringType FireWhen;

        public float Bias;
        public float Treshold;
        public int MaxIterations;

        /// <summary>
        /// Builds a new struct on each get with the values of Perceptron.Initialize(). A plain new
        /// PerceptronProperties has Bias, Treshold and MaxIterations all zero instead.
        /// </summary>
        public static PerceptronProperties DefaultValues
        {
            get
            {
                return new PerceptronProperties
                {
                    CalcFunction = CalculationFunction.Sum,
                    ActivationFunction = QuadaNia.AI.ActivationFunction.Sgn,
                    FireWhen = FiringType.GreaterThanTreshold,
                    Bias = 0.5f,
                    Treshold = 0.5f,
                    MaxIterations = 100,
                };
            }
        }
    }

    /// <summary>
    /// Wich describes the Perceptron
    /// </summary>
    [Serializable]
    public class PerceptronDataModel
    {
        /// <summary>
        /// FromXML reads back only Bias and Weights, so InputCount and OutputCount are written but
        /// ignored on load.
        /// </summary>
        public int InputCount { get; set; }
        public int OutputCount { get; set; }
        public float Bias { get; set; }
        public float[] Weights { get; set; }
    }
}
