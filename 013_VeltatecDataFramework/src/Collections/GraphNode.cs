/*
 * Finds a node by name with a breadth-first search and then rebuilds the route to it. Each node's
 * neighbours come from a delegate rather than a stored edge list. The search records, on each node
 * it discovers, the node it was reached from in Parent. GetPath follows those Parent links back,
 * so it needs a completed search first. Nodes are told apart only by Name, and the caller's
 * visited set is filled in as the search runs.
 */
using System;
using System.Collections.Generic;

namespace Veltatec.Data.Framework.Collections
{
    public class GraphNode<T>
    {
        public GraphNode<T> Parent { get; set; }
        public T Value { get; set; }
        public string Name { get; set; }
        public Func<GraphNode<T>, List<GraphNode<T>>> AdjacentsDelegate;

        public GraphNode(T value, string name, Func<GraphNode<T>, List<GraphNode<T>>> adjacentsDelegate)
        {
            this.Value = value;
            this.Name = name;
            this.AdjacentsDelegate = adjacentsDelegate;
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// Names already in verticesVisitados are never enqueued, so a pre-filled set excludes
        /// those nodes. The root is always enqueued.
        /// </summary>
        public static GraphNode<T> BreadthFirstSearch(HashSet<string> verticesVisitados, GraphNode<T> root, String objective)
        {
            Queue<GraphNode<T>> cola = new Queue<GraphNode<T>>();

            cola.Enqueue(root);

            // Marcamos el nodo principal como visitado
            verticesVisitados.Add(root.Name);

            while (cola.Count != 0)
            {
                GraphNode<T> verticeActual = cola.Dequeue();


                // The first match dequeued is one with the fewest edges from the root.
                if (verticeActual.Name == objective)
                {
                    return verticeActual;
                }

                // Neighbours of every dequeued node come from the root's delegate, not from that
                // node's own delegate.
                List<GraphNode<T>> verticesAdyacentes = root.AdjacentsDelegate(verticeActual);

                foreach (GraphNode<T> verticeAdyacente in verticesAdyacentes)
                {
                    if (!verticesVisitados.Contains(verticeAdyacente.Name))
                    {
                        // Marcamos el nodo como visitado
                        verticesVisitados.Add(verticeAdyacente.Name);
                        // Parent is set only when a node is first discovered, so the links form a
                        // shortest-path tree.
                        verticeAdyacente.Parent = verticeActual;

                        cola.Enqueue(verticeAdyacente);
                    }
                }

            }

            return null;
        }

        public static List<GraphNode<T>> GetPath(GraphNode<T> leaf)
        {
            List<GraphNode<T>> path = new List<GraphNode<T>>();

            Stack<GraphNode<T>> pathStack = new Stack<GraphNode<T>>();

            // The walk stops at the first node whose Parent is null.
            for (GraphNode<T> node = leaf; node != null; node = node.Parent)
            {
                pathStack.Push(node);
            }

            // Popping reverses the order, so a leaf C with parent B and grandparent A yields [A,
            // B, C].
            while (pathStack.Count != 0)
            {
                path.Add(pathStack.Pop());
            }

            return path;
        }
    }
}
