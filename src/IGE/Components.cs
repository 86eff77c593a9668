/*
 * Models links between grid nodes and groups of nodes. Binding and MatrixBind each take a center
 * node and a target node. They store the target-minus-center offset, classify it as vertical,
 * horizontal or cross with a facing direction, and derive a distance strength. BindCost is
 * assigned from outside and never computed here. MatrixNode owns its MatrixBinds and keeps a
 * running cost total, and NodeCluster gathers MatrixNodes, finds the highest- and lowest-cost
 * members, and reduces their bind costs to Sum, Fitness, Normalized and Volume scores.
 */
using System;
using System.Collections.Generic;
using System.Linq;



namespace QuadaNia.IGE
{
    /// <summary>
    /// One directed link from SelfNode to BindedNode. The offset, direction, orientation and
    /// strength all describe BindedNode as seen from SelfNode. The reverse link therefore has
    /// negated deltas but the same orientation and strength.
    /// </summary>
    public class Binding
    {
        public BindDirection Direction = BindDirection.None;
        public BindOrientation Orientation = BindOrientation.None;
        /// <summary>
        /// A collection that holds bind offset locations
        /// </summary>
        private int[] diffCoord;
        /// <summary>
        /// DeltaX is the difference in Node.X, which is Coord[0]. The setters are private, so only
        /// CalculateBinding writes the offset.
        /// </summary>
        public int DeltaX
        {
            get { return diffCoord[0]; }
            private set { diffCoord[0] = value; }
        }
        public int DeltaY
        {
            get { return diffCoord[1]; }
            private set { diffCoord[1] = value; }
        }
        /// <summary>
        /// Scalar strength of the bind
        /// </summary>
        public float BindStrength;
        /// <summary>
        /// Typically calculated as Slope times Strenght times some other factor
        /// This is used to terminate a generation correctly:
        /// If total object cost is above the required fitness, terminate
        /// </summary>
        public float BindCost;

        /// <summary>
        /// Target of the link; null until BindIt runs, and null again after Reset.
        /// </summary>
        public Node BindedNode;
        //! The binded object that is the center point of the binding relation
        public Node SelfNode;
        /// <summary>
        /// Starts with a zero offset, zero strength and cost, no target, and Direction and
        /// Orientation at None. SelfNode stays null until the two-argument BindIt.
        /// </summary>
        public Binding()
        {
            diffCoord = new int[2];
            BindStrength = 0.0f;
            BindCost = 0.0f;
            BindedNode = null;
        }
        /// <summary>
        /// Clears offset, strength, cost and target but leaves SelfNode, Direction and Orientation
        /// as they were, so a reset Binding still reports its last classification. A fresh array
        /// replaces diffCoord instead of being zeroed.
        /// </summary>
        public void Reset()
        {
            diffCoord = new int[2];
            BindCost = 0.0f;
            BindStrength = 0.0f;
            BindedNode = null;
        }
        public void BindIt(Node node, Node self)
        {
            SelfNode = self;
            BindedNode = node;
            CalculateBinding();
        }
        /// <summary>
        /// Needs SelfNode set by an earlier two-argument call; with SelfNode null, CalculateBinding
        /// throws on SelfNode.X.
        /// </summary>
        public void BindIt(Node node)
        {
            BindedNode = node;
            CalculateBinding();
        }
        /// <summary>
        /// Recomputes everything from the nodes' current coordinates, so calling it again after a
        /// node moves refreshes the link. The deltas must be stored before calculateDirection and
        /// calculateValues read them.
        /// </summary>
        public void CalculateBinding()
        {
            DeltaX = BindedNode.X - SelfNode.X;
            DeltaY = BindedNode.Y - SelfNode.Y;
            calculateDirection();
            calculateValues();
            // Adds the current BindCost, which is 0 on a fresh or reset Binding. A cost assigned
            // afterwards reaches SelfNode.TotalCost only through Node.CalculateCost.
            SelfNode.TotalCost += BindCost;
        }
        /// <summary>
        /// Strength is the Euclidean length of the offset: (3, -4) gives 5, (0, -3) gives 3 and (0,
        /// 0) gives 0.
        /// </summary>
        private void calculateValues()
        {
            BindStrength = 0.0f;
            if (DeltaX != 0 && DeltaY != 0)
            {//Pythogarian theorem of length calculation
                BindStrength = (float)Math.Sqrt((DeltaX * DeltaX) + (DeltaY * DeltaY));
            }
            else
            {
                // One delta is zero here, so the sum equals the other delta and its absolute value
                // is the axis distance.
                BindStrength = Math.Abs(DeltaX + DeltaY);//totalStrength
            }
        }
        /// <summary>
        /// Classifies by which deltas are non-zero. Both gives Cross; only DeltaX gives Vertical
        /// (Back when positive, Front when negative); only DeltaY gives Horizontal (Right or Left).
        /// With both zero nothing is assigned, so the previous Direction and Orientation remain.
        /// </summary>
        private void calculateDirection()
        {
            if (DeltaX != 0)
            {
                if (DeltaY != 0)//2DEvaluation
                {
                    // Cross quadrants by (DeltaX, DeltaY) signs: (+,+) RightBack, (+,-) LeftBack,
                    // (-,+) RightFront, (-,-) LeftFront.
                    if (DeltaX > 0)
                    {
                        if (DeltaY > 0)
                            Direction = BindDirection.RightBack;//(1,0,1)
                        if (DeltaY < 0)
                            Direction = BindDirection.LeftBack;
                    }
                    else
                    {
                        if (DeltaY > 0)
                            Direction = BindDirection.RightFront;
                        if (DeltaY < 0)
                            Direction = BindDirection.LeftFront;
                    }
                    Orientation = BindOrientation.Cross;

                }
                else//VerticalEvaluation
                {
                    if (DeltaX > 0)
                    {
                        Direction = BindDirection.Back;
                    }
                    else
                    {
                        Direction = BindDirection.Front;
                    }
                    Orientation = BindOrientation.Vertical;
                }
            }
            else if (DeltaY != 0)
            {
                if (DeltaX != 0)//2DEvaluation
                {
                    if (DeltaY < 0)
                    {
                        if (DeltaX > 0)
                            Direction = BindDirection.RightBack;//(1,0,1)
                        if (DeltaX < 0)
                            Direction = BindDirection.RightFront;
                    }
                    else
                    {
                        if (DeltaX > 0)
                            Direction = BindDirection.LeftBack;
                        if (DeltaX < 0)
                            Direction = BindDirection.LeftFront;
                    }
                    Orientation = BindOrientation.Cross;
                }
                else//HorizontalEvaluation
                {
                    // Reached with DeltaX zero, so the offset lies along Y alone: positive is
                    // Right, negative is Left.
                    if (DeltaY > 0)
                    {
                        Direction = BindDirection.Right;//(0,0,3)
                    }
                    else
                    {
                        Direction = BindDirection.Left;//(0,0,4)
                    }
                    Orientation = BindOrientation.Horizontal;
                }
            }
        }
    }
    /// <summary>
    /// Applies the same offset, direction and strength rules as Binding, but to MatrixNode, with
    /// RelativeCoord indexes 0 and 1 in place of DeltaX and DeltaY. It adds a Binded flag, and its
    /// BindIt leaves node cost updates out.
    /// </summary>
    class MatrixBind
    {
        public BindDirection Direction = BindDirection.None;
        public BindOrientation Orientation = BindOrientation.None;
        /// <summary>
        /// A collection that holds bind offset locations
        /// </summary>
        public int[] RelativeCoord;
        /// <summary>
        /// Scalar strength of the bind
        /// </summary>
        public float BindStrength;
        /// <summary>
        /// Typically calculated as Slope times Strenght times some other factor
        /// This is used to terminate a generation correctly:
        /// If total object cost is above the required fitness, terminate
        /// </summary>
        public float BindCost;
        public MatrixNode BindedNode;
        /// <summary>
        /// The binded object that is the center point of the binding relation
        /// </summary>
        public MatrixNode SelfNode;
        /// <summary>
        /// Is the relation established, checked or crossed
        /// </summary>
        public bool Binded;
        public MatrixBind()
        {
            RelativeCoord = new int[2];
            BindStrength = 0.0f;
            BindCost = 0.0f;
            BindedNode = null;
            Binded = false;
        }
        /// <summary>
        /// Clears Binded along with offset, strength, cost and target; SelfNode, Direction and
        /// Orientation keep their values.
        /// </summary>
        public void Reset()
        {
            RelativeCoord = new int[2];
            BindCost = 0.0f;
            BindStrength = 0.0f;
            BindedNode = null;
            Binded = false;
        }
        /// <summary>
        /// Marks the bind established and computes offset, direction and strength, but leaves
        /// SelfNode.Cost alone; MatrixNode.Bind adds the cost itself.
        /// </summary>
        public void BindIt(MatrixNode node, MatrixNode self)
        {
            SelfNode = self;
            BindedNode = node;
            Binded = true;
            RelativeCoord[0] = node.Coord[0] - self.Coord[0];
            RelativeCoord[1] = node.Coord[1] - self.Coord[1];
            calculateDirection();
            calculateValues();
        }
        /// <summary>
        /// Refreshes the bind after either node's Coord changed and needs both nodes set, as after
        /// BindIt. Subtracting BindCost first and adding it back after keeps this bind counted once
        /// in SelfNode.Cost, since the recompute steps never change BindCost.
        /// </summary>
        public void CalculateBind()
        {
            SelfNode.Cost -= BindCost;
            // X_1 - X_0
            RelativeCoord[0] = BindedNode.Coord[0] - SelfNode.Coord[0];
            // Y_1 - Y_0
            RelativeCoord[1] = BindedNode.Coord[1] - SelfNode.Coord[1];

            calculateDirection();
            calculateValues();
            SelfNode.Cost += BindCost;
        }
        /// <summary>
        /// Same length rule as Binding: offset (2, 2) gives about 2.83, and (0, 5) gives 5.
        /// </summary>
        private void calculateValues()
        {
            BindStrength = 0.0f;
            if (RelativeCoord[0] != 0 && RelativeCoord[1] != 0)
            {//Pythogarian theorem of length calculation
                BindStrength = (float)Math.Sqrt((RelativeCoord[0] * RelativeCoord[0]) + (RelativeCoord[1] * RelativeCoord[1]));
            }
            else
            {
                BindStrength = Math.Abs(RelativeCoord[0] + RelativeCoord[1]);//totalStrength
            }
        }
        /// <summary>
        /// Same classification as Binding with RelativeCoord[0] as the first axis. (1, -1) is Cross
        /// and LeftBack, (-2, 0) is Vertical and Front, (0, 3) is Horizontal and Right, and (0, 0)
        /// leaves both fields unchanged.
        /// </summary>
        private void calculateDirection()
        {
            if (RelativeCoord[0] != 0)
            {
                if (RelativeCoord[1] != 0)//2DEvaluation
                {                    
                    if (RelativeCoord[0] > 0)
                    {
                        if (RelativeCoord[1] > 0)
                            Direction = BindDirection.RightBack;//(1,0,1)
                        if (RelativeCoord[1] < 0)
                            Direction = BindDirection.LeftBack;
                    }
                    else
                    {
                        if (RelativeCoord[1] > 0)
                            Direction = BindDirection.RightFront;
                        if (RelativeCoord[1] < 0)
                            Direction = BindDirection.LeftFront;
                    }
                    Orientation = BindOrientation.Cross;
                    
                }
                else//VerticalEvaluation
                {
                    if (RelativeCoord[0] > 0)
                    {
                        Direction = BindDirection.Back;
                    }
                    else
                    {
                        Direction = BindDirection.Front;
                    }
                    Orientation = BindOrientation.Vertical;
                }
            }
            else if (RelativeCoord[1] != 0)
            {
                if (RelativeCoord[0] != 0)//2DEvaluation
                {
                    if (RelativeCoord[1] < 0)
                    {
                        if (RelativeCoord[0] > 0)
                            Direction = BindDirection.RightBack;//(1,0,1)
                        if (RelativeCoord[0] < 0)
                            Direction = BindDirection.RightFront;
                    }
                    else
                    {
                        if (RelativeCoord[0] > 0)
                            Direction = BindDirection.LeftBack;
                        if (RelativeCoord[0] < 0)
                            Direction = BindDirection.LeftFront;
                    }
                    Orientation = BindOrientation.Cross;
                }
                else//HorizontalEvaluation
                {
                    if (RelativeCoord[1] > 0)
                    {
                        Direction = BindDirection.Right;//(0,0,3)
                    }
                    else
                    {
                        Direction = BindDirection.Left;//(0,0,4)
                    }
                    Orientation = BindOrientation.Horizontal;
                }
            }
        }
    }

    /// <summary>
    /// A grid node that owns the MatrixBinds pointing out of it and records which clusters it
    /// belongs to. Bind and MatrixBind.CalculateBind keep Cost as a running total, while
    /// CalculateCost recounts from Bindings without storing the result.
    /// </summary>
    class MatrixNode
    {
        /// <summary>
        /// Two-element position read by MatrixBind as Coord[0] and Coord[1]. Reset swaps in a new
        /// zeroed array, so references taken earlier keep the old values.
        /// </summary>
        public int[] Coord;
        public List<MatrixBind> Bindings;
        public List<NodeCluster> BelongedClusters;
        /// <summary>
        /// Counts Bind calls since the last reset. NodeCluster.CalculateFitness reads Bindings up
        /// to this count, so it must not exceed Bindings.Count.
        /// </summary>
        public int BindCount;
        public int Index;
        public bool IsClusterLeader;
        public float Cost;
        /// <summary>
        /// Set only by the constructor and SetDepth; Reset leaves it unchanged, and Index too.
        /// </summary>
        private int depth;
        public int Depth
        {
            get { return depth; }
        }
        public MatrixNode(int bindDepth, int index)
        {
            depth = bindDepth;
            Index = index;
            BindCount = 0;
            Cost = 0.0f;
            Coord = new int[2];
            BelongedClusters = new List<NodeCluster>();
            Bindings = new List<MatrixBind>();
        }
        public void SetDepth(int d)
        {
            depth = d;
        }
        /// <summary>
        /// Returns the node to an unplaced, unbound state. Each old bind is reset before the list
        /// is replaced, so any other holder of those MatrixBind objects sees them cleared and
        /// unbound.
        /// </summary>
        public void Reset()
        {
            Cost = 0.0f;
            BindCount = 0;
            IsClusterLeader = false;
            BelongedClusters = new List<NodeCluster>();
            Coord = new int[2];
            for (int i = 0; i < Bindings.Count; i++)
            {
                Bindings[i].Reset();
            }
            Bindings = new List<MatrixBind>();
        }
        /// <summary>
        /// Like Reset, but keeps Coord, clusters and the leader flag.
        /// </summary>
        public void RemoveBindings()
        {
            Cost = 0.0f;
            BindCount = 0;
            for (int i = 0; i < Bindings.Count; i++)
            {
                Bindings[i].Reset();
            }
            Bindings = new List<MatrixBind>();
        }
        /// <summary>
        /// Clears only this node's list; NodeCluster.NodeElements still lists the node until
        /// RemoveElement is called on each cluster.
        /// </summary>
        public void RemoveClusters()
        {
            BelongedClusters = new List<NodeCluster>();
        }

        /// <summary>
        /// The new bind's BindCost is 0 right after BindIt, so Cost does not change here until a
        /// cost is assigned elsewhere.
        /// </summary>
        public void Bind(MatrixNode node)
        {
            MatrixBind bind = new MatrixBind();
            bind.BindIt(node, this);
            Bindings.Add(bind);
            Cost += bind.BindCost;
            BindCount++;
        }
        /// <summary>
        /// Linear search by cluster Index; returns false for an empty list, and duplicate indexes
        /// just match the first.
        /// </summary>
        public bool CheckCluster(int index)
        {
            foreach (NodeCluster nc in BelongedClusters)
            {
                if (nc.Index == index)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Sums BindCost over the whole Bindings list and returns it without writing Cost, so it
        /// can be compared with the running total.
        /// </summary>
        public float CalculateCost()
        {
            float cost = 0;
            foreach (MatrixBind bind in Bindings)
            {
                cost += bind.BindCost;
            }
            return cost;
        }
    }

    /// <summary>
    /// A group of MatrixNodes scored from their bind costs. CalculateFitness must run before
    /// reading PeakNode, LowestNode or the four scores, and again after membership or costs change.
    /// </summary>
    class NodeCluster
    {
        public float Sum;
        public float Fitness;
        public float Normalized;
        public float Volume;
        public int Index;
        public List<MatrixNode> NodeElements;
        public MatrixNode PeakNode;
        public MatrixNode LowestNode;
        public int ElementCount
        {
            get { return NodeElements.Count; }
        }
        public NodeCluster()
        {
            NodeElements = new List<MatrixNode>();
        }
        /// <summary>
        /// Worked example with two members: A has binds costing 2 and 4, B has none. A gives mean 3
        /// and B gives 100, so Sum = 106, Fitness = 103, Normalized = 51.5, and Volume = 51.5 /
        /// sqrt(2), about 36.4. Peak and lowest are picked by node Cost, not by these means.
        /// </summary>
        public void CalculateFitness()
        {
            if (NodeElements.Count > 0)
                PeakNode = NodeElements[0];
            if (NodeElements.Count > 0)
                LowestNode = NodeElements[0];
            // Empty and single-member clusters skip the scan and get a fixed 100 in every score.
            // An empty one also keeps its previous PeakNode and LowestNode.
            if (NodeElements.Count <= 1)
            {
                Sum = 100.0f;
                Fitness = 100.0f;
                Normalized = 100.0f;
                Volume = 100.0f;
                return;
            }
            int subCount = 0;
            int indexCount = 0;
            Fitness = 0;
            Sum = 0;            
            // Each element adds the mean over its own bindings, and Sum keeps the total over all of
            // them. A node with no bindings adds a cost of 100 as one entry.
            foreach (MatrixNode mn in NodeElements)
            {
                // Strict comparisons keep the earliest node on ties.
                if (PeakNode.Cost < mn.Cost) PeakNode = mn;
                if (LowestNode.Cost > mn.Cost) LowestNode = mn;                
                float elementSum = 0;
                subCount = 0;
                // Loops to BindCount instead of Bindings.Count, so BindCount must not exceed the
                // list length.
                for (int i = 0; i < mn.BindCount; i++)
                {
                    elementSum += mn.Bindings[i].BindCost;
                    subCount++;
                }
                if(mn.BindCount <= 0)
                {
                    elementSum += 100.0f;
                    subCount++;                                        
                }
                Sum += elementSum;
                Fitness += elementSum / subCount;
                indexCount++;
            }
            // indexCount equals the member count here, so Normalized is the mean of the per-node
            // means. Dividing by the square root of the count then shrinks Volume as the cluster
            // grows.
            Normalized = Fitness / indexCount;
            Volume = Normalized / (float)Math.Sqrt(ElementCount);
        }
        public void AddElement(MatrixNode node)
        {
            NodeElements.Add(node);
        }
        /// <summary>
        /// Removes the first matching reference and does nothing if the node is absent; the node's
        /// own BelongedClusters is not touched.
        /// </summary>
        public void RemoveElement(MatrixNode node)
        {
            NodeElements.Remove(node);
        }
        /// <summary>
        /// Clears Sum, Index and membership only. Fitness, Normalized, Volume, PeakNode and
        /// LowestNode keep stale values until the next CalculateFitness.
        /// </summary>
        public void Reset()
        {
            Sum = 0;
            Index = 0;
            NodeElements = new List<MatrixNode>();
        }
        /// <summary>
        /// Returns the first member flagged IsClusterLeader, or null if none is.
        /// </summary>
        public MatrixNode GetLeader()
        {
            MatrixNode node = NodeElements.Where(n => n.IsClusterLeader).FirstOrDefault();
            return node;
        }
    }

}
