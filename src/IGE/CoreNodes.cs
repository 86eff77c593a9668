/*
 * Generates random height layouts on a row-by-column grid and scores them by the distances between
 * placed cells. LaneGenerator keeps a fixed pool of LaneNodes. Generate drops nodes on free cells
 * one at a time, writes each height into Matrix and NodeCoords, optionally blanks a square around
 * it, and binds the new node both ways to every earlier one. CostCalculatorHelper turns each
 * binding's strength into a cost using the GeneratorProperties for its orientation. Reset must run
 * before another Generate on the same generator, since Generate clears neither Matrix nor the
 * nodes' bindings.
 */
using System;
using System.Collections.Generic;


namespace QuadaNia.IGE
{
    /// <summary>
    /// Per-orientation cost rules: horizontal, cross and vertical bindings each have their own
    /// formula and multiplier, while Function and Bias apply to all three.
    /// </summary>
    public struct GeneratorProperties
    {
        public FitnessFunction Function;

        public CostCalculation HorizontalCalculation;
        public CostCalculation CrossCalculation;
        public CostCalculation VerticalCalculation;

        public float HorizontalCostMultiplier;
        public float CrossCostMultiplier;
        public float VerticalCostMultiplier;
        public float Bias;

        /// <summary>
        /// Linear minimizing costs with every multiplier and Bias at 1, so a binding's cost equals
        /// its strength; a new value is built on each read.
        /// </summary>
        public static GeneratorProperties Identity
        {
            get { return new GeneratorProperties() { Function = FitnessFunction.Minimize, HorizontalCalculation = CostCalculation.Normal, CrossCalculation = CostCalculation.Normal, VerticalCalculation = CostCalculation.Normal, HorizontalCostMultiplier = 1.0f, CrossCostMultiplier = 1.0f, VerticalCostMultiplier = 1.0f, Bias = 1.0f }; }
        }
    }
    /// <summary>
    /// The min element in the lane environment
    /// </summary>
    public class Node
    {
        public int Index;
        /// <summary>
        /// LaneGenerator fills Coord[0] with the grid row and Coord[1] with the column. X and Y are
        /// just these two slots, so a Binding's DeltaX is a row difference and DeltaY a column
        /// difference.
        /// </summary>
        public int[] Coord;       
        public List<Binding> Bindings;
        /// <summary>
        /// Counts Bind calls alongside Bindings.Count; RemoveBindings zeros both.
        /// </summary>
        public int BindCount;
        /// <summary>
        /// Binding.CalculateBinding raises TotalCost at bind time, and CalculateCost recomputes it.
        /// AvgCost is set only by CalculateCost.
        /// </summary>
        public float TotalCost;
        public float AvgCost;

        public int X
        {
            get { return Coord[0]; }
            set { Coord[0] = value; }
        }
        public int Y
        {
            get { return Coord[1]; }
            set { Coord[1] = value; }
        }

        /// <summary>
        /// The most recently added binding, or null when there are none. LaneGenerator uses it
        /// right after Bind to assign the new binding's cost.
        /// </summary>
        public Binding LastBinding
        {
            get 
            {
                if (Bindings.Count > 0)
                    return Bindings[Bindings.Count - 1];
                else return null;
            }            
        }
        public Binding FirstBinding
        {
            get
            {
                if (Bindings.Count > 0)
                    return Bindings[0];
                else return null;
            }
        }
        public Node() 
        {
            Index = 0;
            Coord = new int[2];
            Bindings = new List<Binding>();
        }
        public Node(int index) 
        {
            Index = index;
            Coord = new int[2];
            Bindings = new List<Binding>();
        }
        /// <summary>
        /// Keeps Index and the Coord array itself, zeroing its entries in place so existing
        /// references to it see the change.
        /// </summary>
        public virtual void Reset()
        {
            Coord[0] = 0;
            Coord[1] = 0;
            RemoveBindings();
        }
        /// <summary>
        /// With costs 2 and 6, TotalCost is 8 and AvgCost is 4. With no bindings, TotalCost is 0
        /// and AvgCost is 0f / 0, which is NaN.
        /// </summary>
        public virtual void CalculateCost()
        {
            AvgCost = 0;
            TotalCost = 0;
            foreach (Binding b in Bindings)
            {
                AvgCost += b.BindCost;
                TotalCost += b.BindCost;
            }
            AvgCost /= Bindings.Count;
        }
        /// <summary>
        /// Bindings still referenced elsewhere are reset too, clearing their target and cost,
        /// before a new empty list replaces the old one.
        /// </summary>
        public virtual void RemoveBindings()
        {
            TotalCost = 0;
            BindCount = 0;
            if (Bindings != null)
            {
                for (int i = 0; i < Bindings.Count; i++)
                {
                    Bindings[i].Reset();
                }
            }
            Bindings = new List<Binding>();
        }
        /// <summary>
        /// The new binding's BindCost is still 0 here, so TotalCost gains nothing; callers assign
        /// the cost afterwards through LastBinding.
        /// </summary>
        public virtual void Bind(Node node)
        {
            Binding bind = new Binding();
            bind.BindIt(node, this);

            Bindings.Add(bind);
            BindCount++;
        }
    }
    internal class CostCalculatorHelper
    {

        /// <summary>
        /// Horizontal and Cross bindings use their own settings, and every other orientation, None
        /// included, falls to the vertical ones; an unknown CostCalculation gives 0. Example:
        /// strength 5, Cross, Quadratic, multiplier 2 and Minimize gives 25 * 2 = 50. With any
        /// other Function and Bias 1, it gives (1 / 25) * 2 = 0.08.
        /// </summary>
        internal static float CalculateCost(Binding binding, GeneratorProperties props)
        {
            if (binding.Orientation == BindOrientation.Horizontal)
            {
                switch (props.HorizontalCalculation)
                {
                    case CostCalculation.Normal:
                        return normalCalc(binding.BindStrength, props.HorizontalCostMultiplier, props.Bias, props.Function);
                    case CostCalculation.Quadratic:
                        return quadCalc(binding.BindStrength, props.HorizontalCostMultiplier, props.Bias, props.Function);
                    case CostCalculation.Cubic:
                        return cubicCalc(binding.BindStrength, props.HorizontalCostMultiplier, props.Bias, props.Function);
                    default:
                        return 0.0f;
                }
            }
            else if (binding.Orientation == BindOrientation.Cross)
            {
                switch (props.CrossCalculation)
                {
                    case CostCalculation.Normal:
                        return normalCalc(binding.BindStrength, props.CrossCostMultiplier, props.Bias, props.Function);
                    case CostCalculation.Quadratic:
                        return quadCalc(binding.BindStrength, props.CrossCostMultiplier, props.Bias, props.Function);
                    case CostCalculation.Cubic:
                        return cubicCalc(binding.BindStrength, props.CrossCostMultiplier, props.Bias, props.Function);
                    default:
                        return 0.0f;
                }
            }
            else
            {
                switch (props.VerticalCalculation)
                {
                    case CostCalculation.Normal:
                        return normalCalc(binding.BindStrength, props.VerticalCostMultiplier, props.Bias, props.Function);
                    case CostCalculation.Quadratic:
                        return quadCalc(binding.BindStrength, props.VerticalCostMultiplier, props.Bias, props.Function);
                    case CostCalculation.Cubic:
                        return cubicCalc(binding.BindStrength, props.VerticalCostMultiplier, props.Bias, props.Function);
                    default:
                        return 0.0f;
                }
            }
        }               

        internal static void CalculateDirection(MatrixBind binding)
        {
            
        }
        /// <summary>
        /// Under Minimize, cost grows with distance; any other Function inverts it to bias over
        /// distance, so close pairs cost more. A zero strength then divides by zero, which in float
        /// arithmetic gives infinity for a positive bias.
        /// </summary>
        private static float normalCalc(float val, float mult, float bias, FitnessFunction fn)
        {
            if (fn == FitnessFunction.Minimize)
                return Math.Abs(val) * mult;
            else
                return (bias / Math.Abs(val)) * mult;
        }
        private static float quadCalc(float val, float mult, float bias, FitnessFunction fn)
        {
            if (fn == FitnessFunction.Minimize)
                return (val * val) * mult;
            else
                return (bias / (val * val)) * mult;
        }
        /// <summary>
        /// The absolute value keeps a cube non-negative, matching the square used by quadCalc.
        /// </summary>
        private static float cubicCalc(float val, float mult, float bias, FitnessFunction fn)
        {
            if (fn == FitnessFunction.Minimize)
                return Math.Abs(val * val * val) * mult;
            else
                return (bias / Math.Abs(val * val * val)) * mult;
        }
    }

    public class LaneGenerator
    {
        /// <summary>
        /// Indexed [row][col]. A value of 0 marks a free cell, a positive value a placed node's
        /// height, and -9 a cell blanked around a node; only 0 counts as free.
        /// </summary>
        public int[][] Matrix;
        /// <summary>
        /// Half-width of the square blanked around each placed node; 0 or less turns blanking off.
        /// </summary>
        public int AridSpace;
        public int MaxIteration;
        public int MaxElement;
        public GeneratorProperties Properties;
        /// <summary>
        /// Cast to int, this caps how many random retries Generate makes before scanning for the
        /// first free cell.
        /// </summary>
        public Creation CreationSpeed;
        /// <summary>
        /// Passed into the height draw as Randomize.Between(1, 1 + HMax).
        /// </summary>
        public int HMax;
        public float MutationLuck = 25.0f;
        /// <summary>
        /// Fixed pool of MaxElement nodes reused across runs; only the first activeCount are placed
        /// in the current layout.
        /// </summary>
        private LaneNode[] nodes;
        /// <summary>
        /// Returns the internal array itself, so a caller sees later writes; entries at
        /// ElementCount and above are not part of the current layout.
        /// </summary>
        public QuadaNia.AI.Coord[] NodeCoords
        {
            get { return coords; }
        }

        private int row;
        private int col;

        private int activeCount;
        private float totalCost;
        private bool isDone;

        public bool IsDone
        {
            get { return isDone; }           
        }
        public float TotalCost
        {
            get { return totalCost; }           
        }
        /// <summary>
        /// A new [row, col] array on each call, so changing it does not reshape the generator.
        /// </summary>
        public int[] Dimension
        {
            get { return new int[] { row, col }; }
        }
        private QuadaNia.AI.Coord[] coords;
        public int Size
        {
            get { return row * col; }
        }
        public int ElementCount
        {
            get { return activeCount; }
        }        

        /// <summary>
        /// Pool size comes from nodePoolCount alone, independent of the grid size; every pooled
        /// node and coordinate starts at zero.
        /// </summary>
        public LaneGenerator(int row, int col, int aridRadius, int nodePoolCount, int hMax = 1)
        {
            Properties = GeneratorProperties.Identity;
            this.CreationSpeed = Creation.Balanced;
            this.MaxElement = nodePoolCount;
            HMax = hMax;
            this.Shape(row, col, aridRadius);

            coords = new QuadaNia.AI.Coord[MaxElement];
            nodes = new LaneNode[MaxElement];

            for (int i = 0; i < MaxElement; i++)
            {
                nodes[i] = new LaneNode(i);
                nodes[i].Coord = new int[2];
                
                coords[i] = QuadaNia.AI.Coord.Zero;
            } 
        }
       
        /// <summary>
        /// Allocates a fresh all-zero Matrix, which discards any earlier layout, but leaves the
        /// node pool and its bindings alone.
        /// </summary>
        public void Shape(int row, int col, int aridRadius)
        {
            Matrix = new int[row][];
            for (int i = 0; i < row; i++)
            {
                Matrix[i] = new int[col];
            }
            this.AridSpace = aridRadius;           
            this.row = row;
            this.col = col;
        }

        /// <summary>
        /// Clears the grid in place and unbinds every pool node. This is needed between runs
        /// because Generate appends bindings to the nodes and treats non-zero cells as taken.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < col; j++)
                {
                    Matrix[i][j] = 0;                    
                }
            }
            for (int i = 0; i < MaxElement; i++)
            {
                nodes[i].Reset();
               
            }
            activeCount = 0;
        }
        /// <summary>
        /// Coord.X selects the row and Coord.Z the column, with Coord.Y stored as the height.
        /// Generate uses the same mapping when filling NodeCoords.
        /// </summary>
        public void SetMatrix(QuadaNia.AI.Coord coord)
        {
            Matrix[(int)coord.X][(int)coord.Z] = (int)coord.Y;
        }
        public void SetMatrix(QuadaNia.AI.Coord coord, int h)
        {
            Matrix[(int)coord.X][(int)coord.Z] = h;
        }
        /// <summary>
        /// Returns the raw cell value rather than a flag: 0 when free, otherwise a height or -9.
        /// </summary>
        public int IsMatrixFilled(QuadaNia.AI.Coord coord)
        {
            return Matrix[(int)coord.X][(int)coord.Z];            
        }
        /// <summary>
        /// hardness is a cost budget: nodes are added until the summed pair cost reaches it.
        /// Example with Identity properties: nodes at (2,7) and then (2,3) add one Horizontal pair
        /// of strength 4, so totalCost becomes 4, and a hardness of 4 stops there.
        /// </summary>
        public void Generate(float hardness)
        {
            int x = 0;
            int y = 0;
            int tr = 0;
            totalCost = 0.0f;
            activeCount = 0;
            isDone = false;
            while (totalCost < hardness && activeCount < MaxElement)
            {               
                y = QuadaNia.AI.Randomize.Between(0, row);
                x = QuadaNia.AI.Randomize.Between(0, col);
                    // A taken cell, whether it holds a node or was blanked, triggers up to
                    // (int)CreationSpeed fresh random picks.
                    if (Matrix[y][x] != 0)
                    {
                        tr = 0;
                        while (tr < (int)CreationSpeed)
                        {//try to find new coordinate that doesnt collides with already generated node
                            tr++;
                            y = QuadaNia.AI.Randomize.Between(0, row);
                            x = QuadaNia.AI.Randomize.Between(0, col);
                            if (Matrix[y][x] == 0)
                                break;
                            // The last random pick is still checked above before this row-major
                            // scan. A full grid ends generation with no node added this round.
                            if (tr >= (int)CreationSpeed)
                            {//if couldnt find, look for first non generated coordinate
                                int[] firstEmpty = getFirstEmptyCoord();
                                if (firstEmpty[0] < 0)
                                {
                                    isDone = true;
                                    break;
                                }
                                y = firstEmpty[0];
                                x = firstEmpty[1];
                                break;
                            }
                        }
                        // Leaves the outer loop, so no node is written when the grid has no free
                        // cell.
                        if (isDone)
                        {
                            break;
                        }
                    }
                    else
                    {//we didnt hit a generated coordinate
                        tr = 0;
                    }
                    //Generate height value
                    Matrix[y][x] = QuadaNia.AI.Randomize.Between(1, 1 + HMax);
                    // The pool node and the NodeCoords entry for slot activeCount both record row
                    // y and column x; NodeCoords also keeps the height in Y.
                    nodes[activeCount].Coord[0] = y;
                    nodes[activeCount].Coord[1] = x;
                    
                    coords[activeCount].X = y;
                    coords[activeCount].Z = x;
                    coords[activeCount].Y = Matrix[y][x];

                    //-9 flag to generate empty space(no coordinate, no prefab) for arid area
                    if (AridSpace > 0)
                    {
                        // Bounds of the square of half-width AridSpace, clipped to the grid. With
                        // AridSpace 1 at (0,0) on a 5 by 5 grid, it spans rows 0-1 and columns
                        // 0-1, blanking three cells besides the node.
                        int[][] loc = getDepthAround(nodes[activeCount]);
                        int[] c1 = new int[2];
                        int[] c2 = new int[2];
                        c1[0] = loc[0][0];
                        c1[1] = loc[0][1];
                        c2[0] = loc[1][0];
                        c2[1] = loc[1][1];
                        for (int i = c1[0]; i <= c2[0]; i++)
                        {
                            for (int j = c1[1]; j <= c2[1]; j++)
                            {
                                if (y == i && x == j)
                                    continue;
                                Matrix[i][j] = -9;
                            }
                        }
                    }                   

                    // Binds the new node both ways to every earlier one. Both bindings of a pair
                    // share orientation and strength, so their costs are equal; only the earlier
                    // node's side is added, counting each pair once. A run of n nodes makes
                    // n(n-1)/2 pairs.
                    for (int i = 0; i < activeCount; i++)
                    {
                        nodes[i].Bind(nodes[activeCount]);
                        nodes[activeCount].Bind(nodes[i]);
                        // The cost is assigned after Bind because Bind computes the orientation
                        // and strength that CalculateCost reads.
                        nodes[i].LastBinding.BindCost = CostCalculatorHelper.CalculateCost(nodes[i].LastBinding, Properties);
                        nodes[activeCount].LastBinding.BindCost = CostCalculatorHelper.CalculateCost(nodes[activeCount].LastBinding, Properties);
                        totalCost += nodes[i].LastBinding.BindCost;
                        
                    }                    
                    activeCount++;
               
            }            
            
            // Set on every exit: budget reached, pool used up or grid full.
            isDone = true;
        }

        /// <summary>
        /// Row-major scan returning [row, col] of the first 0 cell, or [-1, -1] when no cell is
        /// free; -9 cells count as taken.
        /// </summary>
        private int[] getFirstEmptyCoord()
        {
            int[] loc = new int[] { -1, -1 };
            for (int i = 0; i < row; i++)
			{                

                for (int j = 0; j < col; j++)
                {
                    loc[0] = i;
                    loc[1] = j;

                    if (Matrix[i][j] == 0)
                        return loc;
                    
                }
			}
            loc[0] = -1;
            loc[1] = -1;
            return loc;
        }

        /// <summary>
        /// Inclusive corners [top, left] and [bottom, right] of the square around the node, each
        /// clamped into 0..row-1 and 0..col-1.
        /// </summary>
        private int[][] getDepthAround(LaneNode centerNode)
        {
            int[][] loc = new int[2][];            
            loc[0] = new int[2]; 
            loc[1] = new int[2]; 
 
            loc[0][0] = centerNode.Coord[0] - AridSpace;
            if (loc[0][0] < 0) loc[0][0] = 0;
            loc[0][1] = centerNode.Coord[1] - AridSpace;
            if (loc[0][1] < 0) loc[0][1] = 0;
            loc[1][0] = centerNode.Coord[0] + AridSpace;
            if (loc[1][0] >= row) loc[1][0] = row-1;
            loc[1][1] = centerNode.Coord[1] + AridSpace;
            if (loc[1][1] >= col) loc[1][1] = col-1;

            return loc;
        }
        /// <summary>
        /// Same clamped square, taking a raw [row, col] pair.
        /// </summary>
        private int[][] getDepthAround(int[] coord)
        {
            int[][] loc = new int[2][];
            loc[0] = new int[2];
            loc[1] = new int[2];

            loc[0][0] = coord[0] - AridSpace;
            if (loc[0][0] < 0) loc[0][0] = 0;
            loc[0][1] = coord[1] - AridSpace;
            if (loc[0][1] < 0) loc[0][1] = 0;
            loc[1][0] = coord[0] + AridSpace;
            if (loc[1][0] >= row) loc[1][0] = row - 1;
            loc[1][1] = coord[1] + AridSpace;
            if (loc[1][1] >= col) loc[1][1] = col - 1;

            return loc;
        }
    }

    
    /// <summary>
    /// Adds no members to Node; LaneGenerator builds its pool from this type.
    /// </summary>
    internal class LaneNode : Node
    {
        public LaneNode() { }
        public LaneNode(int index) 
            : base(index)
        {
        }
    }
}
