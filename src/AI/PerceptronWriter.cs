/*
 * Saves a perceptron's bias and weights, plus input and output counts, either as XML or as a
 * four-line text file that PerceptronReader reads back. Both methods build the path as root + file
 * and remove any existing file first.
 */
using System.IO;
using System.Xml.Serialization;
using System;

namespace QuadaNia.AI
{
    public class PerceptronWriter
    {
        string root;
        public PerceptronWriter(string rootPath)
        {
            root = rootPath;
        }
        public PerceptronWriter()
        {
            root = "";
        }

        public void ToXML(string file, Perceptron perceptron)
        {
            PerceptronDataModel data = new PerceptronDataModel();
            // Reads the input count from the first training row, so the perceptron must already
            // hold training inputs. Otherwise this line throws.
            data.InputCount = perceptron.inputs[0].Length;
            data.OutputCount = 1;
            data.Bias = perceptron.bias;
            data.Weights = perceptron.weights;

            XmlSerializer XmlSerial = new XmlSerializer(typeof(PerceptronDataModel));

            // A failed delete or create is rethrown as a plain Exception, and the original error
            // and its details are dropped.
            try { if (File.Exists(root + file)) { File.Delete(root + file); } }
            catch (Exception) { throw new Exception("File already exists and can't delete."); }

            try
            {
                using (FileStream fsw = new FileStream(root + file, FileMode.Create, FileAccess.Write))
                {
                    XmlSerial.Serialize(fsw, data);
                }
            }
            catch (Exception) { throw new Exception("File can not created."); }
        }

        /// <summary>
        /// Writes four lines with no trailing newline: input count, 1, bias, then weights joined by
        /// spaces. FromText reads only the bias and weights lines back. Numbers use the current
        /// culture on both sides, so a round trip relies on one culture.
        /// </summary>
        public void ToText(string file, Perceptron perceptron)
        {
            // input count
            string msg = perceptron.inputs[0].Length + Environment.NewLine;

            // output count
            msg += 1 + Environment.NewLine;

            // bias
            msg += perceptron.bias + Environment.NewLine;

            // check file if exist
            if (File.Exists(root + file))
                File.Delete(root + file);

            // Writing weights[0] first places one space between weights and none at the ends, but
            // it requires at least one weight.
            msg += perceptron.weights[0].ToString();
            for (int i = 1; i < perceptron.weights.Length; i++)
            {
                msg += " ";
                msg += perceptron.weights[i].ToString();
            }

            File.WriteAllText(root + file, msg);
        }
    }
}
