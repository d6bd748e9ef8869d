using System;
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Doe.Utils
{
    /// <summary>
    /// Graph helpers over a square adjacency matrix, where matrix[i, j] is non-zero when there is
    /// an edge from node i to node j (the job editor uses them on its steps: an edge is a step
    /// going to another on success or failure).
    /// </summary>
    public static class MatrixHelper
    {
        /// <summary>
        /// The reachability matrix of the graph (its transitive closure, by Warshall's algorithm):
        /// result[i, j] is 1 when node j can be reached from node i over one edge or more, 0
        /// otherwise. A node reaches itself only through a cycle.
        /// </summary>
        public static int[,] GetReachabilityMatrix(int[,] adjacency)
        {
            if (adjacency == null)
            {
                throw new ArgumentNullException("adjacency");
            }
            int n = CheckSquare(adjacency);
            int[,] result = new int[n, n];
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    result[i, j] = adjacency[i, j] != 0 ? 1 : 0;
                }
            }
            for (int k = 0; k < n; k++)
            {
                for (int i = 0; i < n; i++)
                {
                    if (result[i, k] == 0)
                    {
                        continue;
                    }
                    for (int j = 0; j < n; j++)
                    {
                        if (result[k, j] != 0)
                        {
                            result[i, j] = 1;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The simple cycles of the graph made of exactly <paramref name="cycleLength"/> nodes.
        /// Each cycle is listed once, as the zero-based nodes in the order of its edges, starting
        /// at its smallest node: with edges 0→1, 1→2 and 2→1, length 2 gives { 1, 2 }. Length 1
        /// gives the nodes that have an edge to themselves. A length below 1 or above the number
        /// of nodes gives an empty list.
        /// </summary>
        public static List<int[]> SearchForCircles(int[,] adjacency, int cycleLength)
        {
            if (adjacency == null)
            {
                throw new ArgumentNullException("adjacency");
            }
            int n = CheckSquare(adjacency);
            List<int[]> result = new List<int[]>();
            if (cycleLength < 1 || cycleLength > n)
            {
                return result;
            }

            int[] path = new int[cycleLength];
            bool[] onPath = new bool[n];
            for (int start = 0; start < n; start++)
            {
                path[0] = start;
                onPath[start] = true;
                Extend(adjacency, n, start, path, 1, onPath, result);
                onPath[start] = false;
            }
            return result;
        }

        /// <summary>
        /// Extends the path of depth nodes from its last node through nodes greater than its
        /// start (so each cycle is found from its smallest node only), and records it when it has
        /// the wanted length and its last node leads back to the start.
        /// </summary>
        private static void Extend(int[,] adjacency, int n, int start, int[] path, int depth, bool[] onPath, List<int[]> result)
        {
            int last = path[depth - 1];
            if (depth == path.Length)
            {
                if (adjacency[last, start] != 0)
                {
                    result.Add((int[])path.Clone());
                }
                return;
            }
            for (int next = start + 1; next < n; next++)
            {
                if (adjacency[last, next] == 0 || onPath[next])
                {
                    continue;
                }
                path[depth] = next;
                onPath[next] = true;
                Extend(adjacency, n, start, path, depth + 1, onPath, result);
                onPath[next] = false;
            }
        }

        private static int CheckSquare(int[,] matrix)
        {
            int n = matrix.GetLength(0);
            if (matrix.GetLength(1) != n)
            {
                throw new ArgumentException("The matrix is not square.", "matrix");
            }
            return n;
        }
    }
}
