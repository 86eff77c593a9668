using System;
using System.Threading;

namespace QuadaNia.AI
{
    /// <summary>
    /// Perceptron works with 0 or 1 results and doesn't support float results. 
    /// To train a perceptron, the problem must be trainable with a single line (linear seperable). e.g. OR; AND etc.
    /// </summary>
    public class Perceptron
    {
        internal CalculationFunction calcType;
        internal ActivationFunction activationType;
        internal FiringType fireWhen;

        internal Thread asyncTrain;
        internal Thread asyncProcess;
        // Held while a row or a cycle works on net, delta, weights and the run's counters, so the
        // worker threads and Process take turns.
        readonly object sync = new object();

        internal float[][] inputs;
        internal float[] weights, actualOutputs;
        internal float[] outputs;
        internal float bias, treshold, delta;
        internal float learnRate;
        internal float avgError;
        internal int maxIteration;
        int inputCount, inputLength;
        int iteration, errors;
        float net, maxError, lastResult;

        bool trainingDone, processDone;
        public int AsyncProcessSpeed = 100;

        public Action OnPerCyclePassed;
        public Action OnTrainComplated;
        public Action<float> OnProcessComplated;

        public int CyclePassed{ get { return iteration; } }
        public float AvgError{get { return avgError; } }
        public float MaxError{ get { return maxError; } }
        public float LastProcessResult { get { return lastResult; } }
        public bool IsProcessDone { get { return processDone; } }
        public bool IsTrainingDone { get { return trainingDone; } }
        public float Bias { get { return bias; } set { bias = value; } }

        /// <summary>
        /// Initializes the Perceptron.
        /// Default properties are (maxIterations: 100 threshold: 0.5 bias: 0.5 sumFunction: Sum activationFunction: Sgn avtiveWhen: Greater)
        /// </summary>
        /// <param name="inputs">7 15 like inputs</param>
        /// <param name="outputs">7 15 like outputs</param>
        public void Initialize(float[][] inputs, float[] outputs)
        {
            this.inputs = inputs;
            this.outputs = outputs;

            maxIteration = 100;
            treshold = 0.5f;
            bias = 0.5f;
            calcType = CalculationFunction.Sum;
            activationType = ActivationFunction.Sgn;
            fireWhen = FiringType.GreaterThanTreshold;

            internalInitialize();
        }
        public void Initialize(float[][] inputs, float[] outputs, PerceptronProperties properties)
        {
            this.inputs = inputs;
            this.outputs = outputs;

            bias = properties.Bias;
            maxIteration = properties.MaxIterations;
            treshold = properties.Treshold;
            calcType = properties.CalcFunction;
            activationType = properties.ActivationFunction;

            internalInitialize();
        }
        public void Initialize(float[][] inputs, float[] outputs, float treshold, int maxCycle)
        {
            this.inputs = inputs;
            this.outputs = outputs;
            this.treshold = treshold;
            maxIteration = maxCycle;
            calcType = CalculationFunction.Sum;
            activationType = ActivationFunction.Sgn;
            fireWhen = FiringType.GreaterThanTreshold;

            internalInitialize();
        }
        public void Initialize(float[][] inputs, float[] outputs, float treshold, int maxCycle, CalculationFunction sumFunction, ActivationFunction activationFunction, FiringType fireWhen)
        {
            this.inputs = inputs;
            this.outputs = outputs;
            this.treshold = treshold;
            maxIteration = maxCycle;
            calcType = sumFunction;
            activationType = activationFunction;
            this.fireWhen = fireWhen;

            internalInitialize();
        }
        public void Initialize(PerceptronProperties properties)
        {
            bias = properties.Bias;
            maxIteration = properties.MaxIterations;
            treshold = properties.Treshold;
            calcType = properties.CalcFunction;
            activationType = properties.ActivationFunction;
        }
        public void Initialize()
        {
            maxIteration = 100;
            treshold = 0.5f;
            bias = 0.5f;
            calcType = CalculationFunction.Sum;
            activationType = ActivationFunction.Sgn;
            fireWhen = FiringType.GreaterThanTreshold;
        }

        /// <summary>
        /// Edit variables
        /// </summary>
        /// <param name="treshold"></param>
        /// <param name="maxCycle"></param>
        public void SetProperties(float treshold, int maxCycle)
        {
            this.treshold = treshold;
            maxIteration = maxCycle;
        }
        public void SetProperties(PerceptronProperties properties)
        {
            bias = properties.Bias;
            maxIteration = properties.MaxIterations;
            treshold = properties.Treshold;
            calcType = properties.CalcFunction;
            activationType = properties.ActivationFunction;
            fireWhen = properties.FireWhen;
        }

        /// <summary>
        /// Reset perceptron's weights
        /// </summary>
        public void Reset()
        {
            createWeights();
            resetValues();
        }

        /// <summary>
        /// Loads weights to perceptron
        /// </summary>
        /// <param name="w">Weights</param>
        public void LoadWeights(float[] w)
        {
            weights = w;
        }

        /// <summary>
        /// Export's weights for saving or overwriting
        /// </summary>
        /// <returns>Weights array</returns>
        public float[] ExportWeights()
        {
            return weights;
        }

        internal void internalInitialize()
        {
            // inputLength is the number of training rows and inputCount the width of the first
            // row, so every row is assumed to be at least that wide.
            inputLength = inputs.Length;
            inputCount = inputs[0].Length;
            actualOutputs = new float[outputs.Length];

            createWeights();
        }
        void createWeights()
        {
            // One weight per input column; the bias is kept apart and is not stored in this array.
            weights = new float[inputCount];

            for (int i = 0; i < inputCount; i++)
            {
                weights[i] = Randomize.Between(-1f, 1f);
            }
        }
        void resetValues()
        {
            iteration = 0;
            maxError = 0;
            trainingDone = false;
        }

        /// <summary>
        /// Trainig perceptron to prepare for testing
        /// </summary>
        /// <param name="learnRate"></param>
        public void Train(float learnRate)
        {
            // A zero inputCount means internalInitialize has not run yet, so rows and weights are
            // set up here before training.
            if (inputCount == 0) internalInitialize();

            this.learnRate = learnRate;

            // The iteration counter and done flag are cleared so that each call gets a full
            // maxIteration budget.
            resetValues();

            training();
        }

        /// <summary>
        /// Process the perceptron
        /// If the perceptron is not traned it will be misslead.
        /// Use Train() or TrainAsync() first.
        /// </summary>
        /// <param name="inputs"></param>
        /// <returns></returns>
        public float Process(float[] inputs)
        {
            float output = 0;
            processDone = false;
            
            lock (sync)
            {
                calculate(inputs);
                output = activation();
            }

            lastResult = output;
            processDone = true;
            return output;
        }

        /// <summary>
        /// Trains the perceptron as async task. OnTrainComplated is called when finished.
        /// </summary>
        /// <param name="learnRate"></param>
        public void TrainAsync(float learnRate)
        {
            // A worker that is still running sees the new thread at its next cycle and stops.
            lock (sync)
            {
                this.learnRate = learnRate;
                resetValues();

                asyncTrain = new Thread(asyncTraining);
                asyncTrain.Start();
            }
        }
        public void ProcessAsync(float[] inputs)
        {
            lock (sync)
            {
                processDone = false;

                // Each worker gets its own inputs, so a newer call does not change them.
                asyncProcess = new Thread(() => asyncProcessing(inputs));
                asyncProcess.Start();
            }
        }

        void training()
        {
            float output = 0f;
            float avg = 0;
            avgError = 0;

            // Each pass over all rows is one cycle, and training stops early on the first cycle
            // with no misclassified row.
            while (iteration < maxIteration)
            {
                errors = 0;
                avg = 0;

                for (int C = 0; C < inputLength; ++C)
                {
                    // run the outputs result
                    calculate(inputs[C]);

                    output = activation();

                    // get the diff then error goes down with direction
                    delta = outputs[C] - output;

                    // add the error
                    calculateWeights(C);

                    // if the delta is not zero we found a error
                    if (delta != 0)
                        errors++;


                    // maxError keeps the signed delta with the largest magnitude of the run.
                    if (Math.Abs(delta) > Math.Abs(maxError))
                        maxError = delta;
                    
                    avg += delta;
                }

                // finish cycle
                iteration++;

                // avg is the mean signed error of this cycle; for example two rows with deltas 1
                // and -1 give 0.
                avg /= inputLength;
                avgError += avg;
                if (errors == 0)
                    break;
            }
            // AvgError is the mean of the cycle means.
            avgError /= iteration;
            trainingDone = true;
        }

        /// <summary>
        /// The event callbacks run on the worker thread, so handlers that touch Unity objects must
        /// hand work back to the main thread.
        /// </summary>
        void asyncTraining()
        {
            float output = 0f;
            while (iteration < maxIteration)
            {
                lock (sync)
                {
                    // A newer TrainAsync call has restarted training, so this worker stops.
                    if (asyncTrain != Thread.CurrentThread) return;

                    errors = 0;

                    for (int C = 0; C < inputLength; ++C)
                    {
                        // run the outputs result
                        calculate(inputs[C]);

                        output = activation();

                        // get the diff then error goes down with direction
                        delta = outputs[C] - output;

                        // add the error
                        calculateWeights(C);

                        // if the delta is not zero we found a error
                        if (delta != 0)
                            errors++;
                        
                        if (Math.Abs(delta) > Math.Abs(maxError)) maxError = delta;
                    }

                    // finish cycle
                    iteration++;

                    if (errors == 0) break;
                }

                OnPerCyclePassed?.Invoke();

                // The sleep after every cycle paces training, so AsyncProcessSpeed sets the number
                // of milliseconds between cycles.
                Thread.Sleep(AsyncProcessSpeed);
            }

            lock (sync)
            {
                if (asyncTrain != Thread.CurrentThread) return;
                trainingDone = true;
            }
            OnTrainComplated?.Invoke();
        }
        void asyncProcessing(float[] activeInputs)
        {
            float output = 0;
            lock (sync)
            {
                calculate(activeInputs);
                output = activation();

                // Only the newest ProcessAsync call sets the result and the done flag.
                if (asyncProcess == Thread.CurrentThread)
                {
                    lastResult = output;
                    processDone = true;
                }
            }

            OnProcessComplated?.Invoke(output);
        }

        void calculateWeights(int inputIndex)
        {
            for (int j = 0; j < inputCount; ++j)
            {
                // Perceptron rule: w += x * delta * rate. For example x=1, delta=1, rate=0.1
                // raises the weight by 0.1.
                weights[j] = weights[j] + (inputs[inputIndex][j] * delta * learnRate);
            }
            // The bias moves as a weight whose input is always 1.
            bias += delta * learnRate;
        }

        void calculate(float[] activeInputs)
        {
            // sum of (input[i] * weight[i]) plus bias
            switch (calcType)
            {
                case CalculationFunction.Sum:
                    net = 0;
                    // The loop runs over weights.Length, so the input must have at least that many
                    // values; loaded weights decide that length.
                    for (int i = 0; i < weights.Length; i++)
                        net += activeInputs[i] * weights[i];
                    net += bias;
                    break;
                default:
                    break;
            }
        }

        float activation()
        {
            // sgn is a simple activation function
            // if the value is bigger than the treshold
            // return 1, else return 0
            float res = 0;

            switch (activationType)
            {
                case ActivationFunction.Sgn:
                    res = sgnFunction();
                    break;
                default:
                    break;
            }
            return res;
        }

        float sgnFunction()
        {
            float result = 0;
            // The comparison is strict, so a net exactly equal to the threshold gives 0.
            if (net > treshold)
                result = 1;
            else
                result = 0;
            return result;
        }
    }
}
