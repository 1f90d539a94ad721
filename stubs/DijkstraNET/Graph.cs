// Stand-in for DijkstraNET (not served on NuGet): nodes numbered in the order they are added,
// directed weighted edges, and Dijkstra's shortest path between two nodes.
using System.Collections.Generic;

namespace DijkstraNET
{
    public class Graph
    {
        private readonly List<List<KeyValuePair<int, double>>> edges = new List<List<KeyValuePair<int, double>>>();

        /// <summary>Adds a node and returns its number (0, 1, 2, ...).</summary>
        public int AddNode()
        {
            edges.Add(new List<KeyValuePair<int, double>>());
            return edges.Count - 1;
        }

        /// <summary>A directed edge from one node to another with a non-negative cost.</summary>
        public void Connect(int from, int to, double cost)
        {
            edges[from].Add(new KeyValuePair<int, double>(to, cost));
        }

        public ShortestPathResult GetShortestPath(int from, int to)
        {
            var distance = new double[edges.Count];
            var done = new bool[edges.Count];
            for (int i = 0; i < distance.Length; i++) distance[i] = double.PositiveInfinity;
            distance[from] = 0;

            while (true)
            {
                int current = -1;
                for (int i = 0; i < distance.Length; i++)
                {
                    if (!done[i] && !double.IsPositiveInfinity(distance[i]) && (current == -1 || distance[i] < distance[current]))
                        current = i;
                }
                if (current == -1 || current == to) break;

                done[current] = true;
                foreach (var edge in edges[current])
                {
                    if (distance[current] + edge.Value < distance[edge.Key])
                        distance[edge.Key] = distance[current] + edge.Value;
                }
            }

            return new ShortestPathResult(distance[to]);
        }
    }

    public class ShortestPathResult
    {
        internal ShortestPathResult(double distance)
        {
            Distance = distance;
        }

        /// <summary>False when no path joins the two nodes.</summary>
        public bool IsPathAvailable => !double.IsPositiveInfinity(Distance);

        /// <summary>Total cost of the path.</summary>
        public double Distance { get; }
    }
}
