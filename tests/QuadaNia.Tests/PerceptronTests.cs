/*
 * Tests the perceptron on the two-input AND and OR tables: training through every Initialize
 * overload, property changes and Reset, training and processing on a worker thread, the error
 * statistics of a run, and loaded weights. It also round-trips a trained net through the text and
 * XML formats with PerceptronReader, PerceptronWriter and PerceptronStreamer. Each test instance
 * gets its own directory under the temp path, created in the constructor and deleted with its
 * contents in Dispose, so file tests never share files or leave them behind.
 */
using System;
using System.IO;
using System.Threading;
using QuadaNia.AI;
using Xunit;

namespace QuadaNia.Tests
{
    public class PerceptronTests : IDisposable
    {
        static readonly float[][] inputs = { new[] { 0f, 0f }, new[] { 0f, 1f }, new[] { 1f, 0f }, new[] { 1f, 1f } };
        static readonly float[] and = { 0f, 0f, 0f, 1f };
        static readonly float[] or = { 0f, 1f, 1f, 1f };

        /// <summary>
        /// A fresh GUID per instance; xUnit builds one instance per test, so each test has its own
        /// folder.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + Path.DirectorySeparatorChar;

        public PerceptronTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Process returns the class as an exact 0 or 1, so plain equality is enough.
        /// </summary>
        static void assertAnswers(Perceptron p, float[] expected)
        {
            for (int i = 0; i < inputs.Length; i++)
                Assert.Equal(expected[i], p.Process(inputs[i]));
        }

        static Perceptron trainedOnAnd()
        {
            var p = new Perceptron();
            p.Initialize(inputs, and);
            p.Train(0.1f);
            return p;
        }

        [Fact]
        public void EachInitializeLearnsAnd()
        {
            // The four overloads range from the training set alone to one that gives every
            // setting; each must learn AND within 100 cycles.
            var overloads = new Action<Perceptron>[]
            {
                p => p.Initialize(inputs, and),
                p => p.Initialize(inputs, and, PerceptronProperties.DefaultValues),
                p => p.Initialize(inputs, and, 0.5f, 100),
                p => p.Initialize(inputs, and, 0.5f, 100, CalculationFunction.Sum, ActivationFunction.Sgn, FiringType.GreaterThanTreshold),
            };
            foreach (var initialize in overloads)
            {
                var p = new Perceptron();
                initialize(p);
                p.Train(0.1f);

                Assert.True(p.IsTrainingDone);
                Assert.InRange(p.CyclePassed, 1, 100);
                assertAnswers(p, and);
                // The last input processed was 1,1, whose AND answer is 1.
                Assert.Equal(1f, p.LastProcessResult);
                Assert.True(p.IsProcessDone);
            }
        }

        [Fact]
        public void SetPropertiesAndResetStartANewRun()
        {
            var p = trainedOnAnd();
            PerceptronProperties props = PerceptronProperties.DefaultValues;
            // One allowed iteration, so once Reset clears the cycle count and the done flag, the
            // next Train runs exactly one cycle.
            props.MaxIterations = 1;
            p.SetProperties(props);
            p.Reset();
            Assert.Equal(0, p.CyclePassed);
            Assert.False(p.IsTrainingDone);

            p.Train(0.1f);
            Assert.Equal(1, p.CyclePassed);

            // Raising the limit again lets a further Train finish learning AND.
            p.SetProperties(0.5f, 100);
            p.Train(0.1f);
            assertAnswers(p, and);
        }

        static void trainAsync(Perceptron p, float learnRate)
        {
            // Set by the completion callback; the ten-second wait fails the test rather than
            // hanging it if the worker never finishes.
            var trained = new ManualResetEventSlim();
            p.OnTrainComplated = trained.Set;
            p.AsyncProcessSpeed = 1;
            p.TrainAsync(learnRate);
            Assert.True(trained.Wait(10000));
        }

        [Fact]
        public void TrainsAndProcessesOnAWorkerThread()
        {
            var p = new Perceptron();
            p.Initialize(inputs, or);
            // Weights that get every 1 wrong, so the first cycle has errors.
            p.LoadWeights(new[] { -1f, -1f });
            int cycles = 0;
            p.OnPerCyclePassed = () => cycles++;
            trainAsync(p, 0.1f);

            Assert.True(p.IsTrainingDone);
            assertAnswers(p, or);
            // The cycle without errors ends the run before it is announced.
            Assert.Equal(p.CyclePassed - 1, cycles);

            float handed = -1f;
            var processed = new ManualResetEventSlim();
            // The result reaches the callback and is also kept in LastProcessResult; 1 and 0 under
            // OR gives 1.
            p.OnProcessComplated = r => { handed = r; processed.Set(); };
            p.ProcessAsync(new[] { 1f, 0f });
            Assert.True(processed.Wait(10000));
            Assert.Equal(1f, handed);
            Assert.Equal(1f, p.LastProcessResult);
            Assert.True(p.IsProcessDone);

            // Two calls in quick succession: each answers its own inputs, and the newer one's
            // result is the one kept.
            for (int run = 0; run < 200; run++)
            {
                var answers = new System.Collections.Generic.List<float>();
                var both = new CountdownEvent(2);
                // Callbacks may run on different threads at once, so the list is locked; sorting
                // removes the arbitrary finishing order before the compare.
                p.OnProcessComplated = r => { lock (answers) answers.Add(r); both.Signal(); };
                p.ProcessAsync(new[] { 1f, 1f });
                p.ProcessAsync(new[] { 0f, 0f });
                Assert.True(both.Wait(10000));
                answers.Sort();
                Assert.Equal(new[] { 0f, 1f }, answers);
                // 0 is the answer to 0,0, the later call.
                Assert.Equal(0f, p.LastProcessResult);
            }
        }

        [Fact]
        public void MaxErrorAndAvgErrorDescribeTheLastRun()
        {
            var p = new Perceptron();
            p.Initialize(new[] { new[] { 1f } }, new[] { 1f });
            p.LoadWeights(new[] { -1f });
            p.Train(0.5f);
            // Cycle errors 1, 1, then 0.
            Assert.Equal(3, p.CyclePassed);
            // The average of the cycle errors 1, 1 and 0 over three cycles is 2/3.
            Assert.Equal(2f / 3f, p.AvgError, 5);
            Assert.Equal(1f, p.MaxError);

            // A new run where the row is first answered 1 instead of 0: delta -1, then 0.
            p.Initialize(new[] { new[] { 1f } }, new[] { 0f });
            p.Reset();
            p.LoadWeights(new[] { 1f });
            trainAsync(p, 0.5f);
            Assert.Equal(2, p.CyclePassed);
            // MaxError keeps the sign of the delta: this run's deltas, -1 and 0, give -1, not the
            // signed maximum 0.
            Assert.Equal(-1f, p.MaxError);
        }

        [Fact]
        public void LoadedWeightsDecide()
        {
            var p = new Perceptron();
            p.Initialize(inputs, and);
            float[] w = { 1f, 1f };
            p.LoadWeights(w);

            // ExportWeights returns the very array that was loaded, not a copy.
            Assert.Same(w, p.ExportWeights());
            // No training is run, so the weights 1,1 alone decide, and they answer OR, not the AND
            // targets given to Initialize.
            assertAnswers(p, new[] { 0f, 1f, 1f, 1f });
        }

        [Fact]
        public void TrainingSetIsReadFromText()
        {
            File.WriteAllText(root + "and.txt", "0,0,0\n0,1,0\n1,0,0\n1,1,1");
            var reader = new PerceptronReader(root);

            // Each line splits on the comma into two inputs and a target; the returned row keeps
            // all three values, so the last line reads 1, 1, 1.
            float[][] rows = reader.TrainingSet("and.txt", 2, ',');
            Assert.Equal(new[] { 1f, 1f, 1f }, rows[3]);

            var p = new Perceptron();
            p.Initialize();
            reader.TrainingSet("and.txt", 2, p, ',');
            p.Train(0.1f);
            assertAnswers(p, and);

            // The x on the second line is reported as "Line: 1", counting from zero, by both
            // TrainingSet overloads, each throwing a plain Exception.
            File.WriteAllText(root + "bad.txt", "0,0,0\n0,x,0");
            Assert.Contains("Line: 1", Assert.Throws<Exception>(() => reader.TrainingSet("bad.txt", 2, ',')).Message);
            Assert.Contains("Line: 1", Assert.Throws<Exception>(() => reader.TrainingSet("bad.txt", 2, p, ',')).Message);
        }

        static void assertSameNet(Perceptron saved, Perceptron loaded)
        {
            // A loaded net must match the saved one in bias and weights and still answer AND.
            Assert.Equal(saved.Bias, loaded.Bias);
            Assert.Equal(saved.ExportWeights(), loaded.ExportWeights());
            assertAnswers(loaded, and);
        }

        [Fact]
        public void XmlRoundTrip()
        {
            var p = trainedOnAnd();
            new PerceptronWriter(root).ToXML("p.xml", p);

            var loaded = new Perceptron();
            loaded.Initialize();
            new PerceptronReader(root).FromXML("p.xml", loaded);
            assertSameNet(p, loaded);
        }

        [Fact]
        public void TextRoundTripAndBadBias()
        {
            var p = trainedOnAnd();
            new PerceptronWriter(root).ToText("p.txt", p);

            var loaded = new Perceptron();
            loaded.Initialize();
            var reader = new PerceptronReader(root);
            reader.FromText("p.txt", loaded);
            assertSameNet(p, loaded);

            // A line that is not a number, abc here, makes FromText throw.
            File.WriteAllText(root + "bad.txt", "2\n1\nabc\n0.1 0.2");
            Assert.Throws<Exception>(() => reader.FromText("bad.txt", loaded));
        }

        [Fact]
        public void StreamerReadsAndWritesUnderItsRoot()
        {
            var p = trainedOnAnd();
            var streamer = new PerceptronStreamer(root);
            streamer.Write.ToXML("s.xml", p);
            // The streamer resolves names against its root, so the file lands at the root joined
            // with the name.
            Assert.True(File.Exists(root + "s.xml"));

            var loaded = new Perceptron();
            loaded.Initialize();
            streamer.Read.FromXML("s.xml", loaded);
            assertSameNet(p, loaded);
        }
    }
}
