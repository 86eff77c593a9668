/*
 * Parses training rows from delimited text files, and loads a saved bias and weights from XML or
 * from the four-line text layout into a Perceptron. Each path is root + file. The parameterless
 * constructor leaves root null, and C# concatenates null as empty, so file is then used as given.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System;

namespace QuadaNia.AI
{
    public class PerceptronReader
    {
        string root;

        public PerceptronReader(string rootPath)
        {
            root = rootPath;
        }

        public PerceptronReader()
        {

        }

        /// <summary>
        /// Each row gets inputCount inputs followed by the output at index inputCount, and the
        /// output is taken from the line's last field. For example, "1 0 9 1" with inputCount 2
        /// gives {1, 0, 1} and skips the 9. A line with fewer fields, or an empty field from
        /// doubled separators, fails with an exception. Reported line numbers are zero-based.
        /// </summary>
        public float[][] TrainingSet(string file, int inputCount, char separator = ' ')
        {
            string[] data;

            string[] lines = File.ReadAllLines(root + file);
            int lineCount = lines.Length;

            float[][] floats = new float[lineCount][];

            for (int i = 0; i < lineCount; i++)
            {
                floats[i] = new float[inputCount + 1];
                data = lines[i].Split(separator);

                for (int j = 0; j < inputCount; j++)
                {
                    if (!float.TryParse(data[j], out floats[i][j]))
                    { throw new Exception("Input can not be parsed to float. Line: " + i + " Value: " + data[j]); }
                }
                if (!float.TryParse(data[data.Length - 1], out floats[i][inputCount]))
                { throw new Exception("Output can not be parsed to float. Line: " + i + " Value: " + data[data.Length - 1]); }
            }
            return floats;
        }

        /// <summary>
        /// Parses the output before the inputs, then writes the arrays straight into the
        /// perceptron. internalInitialize recomputes the counts, allocates actualOutputs and
        /// replaces any existing weights with new random ones, so weights must be loaded after this
        /// call.
        /// </summary>
        public void TrainingSet(string file, int inputCount, Perceptron perceptron, char separator = ' ')
        {
            string[] data;

            string[] lines = File.ReadAllLines(root + file);
            int lineCount = lines.Length;

            float[][] floats = new float[lineCount][];
            float[] outputs = new float[lineCount];

            for (int i = 0; i < lineCount; i++)
            {
                floats[i] = new float[inputCount];

                data = lines[i].Split(separator);

                if (!float.TryParse(data[data.Length - 1], out outputs[i]))
                { throw new Exception("Output can not be parsed to float. Line: " + i + " Value: " + data[data.Length - 1]); }
                
                for (int j = 0; j < inputCount; j++)
                {
                    if (!float.TryParse(data[j], out floats[i][j]))
                    { throw new Exception("Input can not be parsed to float. Line: " + i + " Value: " + data[j]); }
                }
            }
            perceptron.inputs = floats;
            perceptron.outputs = outputs;
            perceptron.internalInitialize();
        }
        /// <summary>
        /// DTDs are ignored and no resolver is set, so the reader fetches no external resources.
        /// Only bias and weights change: the inputs and counts of the perceptron stay as they were.
        /// </summary>
        public void FromXML(string file, Perceptron perceptron)
        {
            XmlSerializer XmlSerial = new XmlSerializer(typeof(PerceptronDataModel));

            using (FileStream fsr = new FileStream(root + file, FileMode.Open, FileAccess.Read))
            using (XmlReader reader = XmlReader.Create(fsr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                PerceptronDataModel data = (PerceptronDataModel)XmlSerial.Deserialize(reader);

                perceptron.bias = data.Bias;
                // Copies into a fresh array so the perceptron does not hold the deserialized
                // object's array.
                perceptron.weights = new float[data.Weights.Length];

                for (int i = 0; i < data.Weights.Length; i++)
                    perceptron.weights[i] = data.Weights[i];
            }
        }

        public void FromText(string file, Perceptron perceptron)
        {
            string[] lines = File.ReadAllLines(root + file);

            float resultBias = 0;
            if (!float.TryParse(lines[2], out resultBias))
                throw new Exception("Bias can not be parsed to float.");

            perceptron.bias = resultBias;
            string[] strWeights = lines[3].Split(' ');
            perceptron.weights = new float[strWeights.Length];

            for (int i = 0; i < strWeights.Length; i++)
            {
                if (!float.TryParse(strWeights[i], out perceptron.weights[i]))
                    throw new Exception("Weight can not be parsed to float. Index: " + i);
            }
        }
    }
}
