/*
 * Pairs a PerceptronReader and a PerceptronWriter built on the same root path, exposed through
 * Read and Write, so one object both loads and saves perceptrons.
 */
namespace QuadaNia.AI
{
    public class PerceptronStreamer
    {
        PerceptronReader read;
        PerceptronWriter write;

        public PerceptronReader Read { get { return read; } }
        public PerceptronWriter Write { get { return write; } }

        public PerceptronStreamer(string rootPath)
        {
            read = new PerceptronReader(rootPath);
            write = new PerceptronWriter(rootPath);
        }

        public PerceptronStreamer()
        {
            read = new PerceptronReader();
            write = new PerceptronWriter();
        }
    }
}
