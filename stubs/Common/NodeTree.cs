// Stand-in for the generic tree library (namespace Common) that Back end builds on; no registry
// serves it. Only what the code calls: a tree whose Root holds no data, and its nodes.
namespace Common
{
    using System.Collections.Generic;

    public interface ITree<T>
    {
        INode<T> Root { get; }
        IEnumerable<INode<T>> Nodes { get; }
        INode<T> AddChild(T unDato);
    }

    public interface INode<T>
    {
        T Data { get; set; }
        INode<T> Parent { get; }
        INode<T> Child { get; }
        NodeList<T> DirectChildren { get; }
        ITree<T> Tree { get; }
        INode<T> AddChild(T unDato);
    }

    public class NodeList<T>
    {
        public NodeList(IEnumerable<INode<T>> unosNodos)
        {
            this.Nodes = unosNodos;
        }

        public IEnumerable<INode<T>> Nodes { get; private set; }
    }

    /// <summary>
    /// A node; the tree is its top node. Listings are copies, so a node may get children while
    /// they are walked.
    /// </summary>
    public class NodeTree<T> : ITree<T>, INode<T>
    {
        private readonly List<INode<T>> hijos = new List<INode<T>>();
        private NodeTree<T> padre;

        public static ITree<T> NewTree()
        {
            return new NodeTree<T>();
        }

        public T Data { get; set; }

        public INode<T> Root
        {
            get { return this; }
        }

        public INode<T> Parent
        {
            get { return this.padre; }
        }

        public INode<T> Child
        {
            get { return this.hijos.Count > 0 ? this.hijos[0] : null; }
        }

        public NodeList<T> DirectChildren
        {
            get { return new NodeList<T>(this.hijos.ToArray()); }
        }

        public ITree<T> Tree
        {
            get { return this.padre == null ? this : this.padre.Tree; }
        }

        /// <summary>Every node below this one, depth first, in the order added.</summary>
        public IEnumerable<INode<T>> Nodes
        {
            get
            {
                List<INode<T>> unosNodos = new List<INode<T>>();
                foreach (NodeTree<T> unHijo in this.hijos)
                {
                    unosNodos.Add(unHijo);
                    unosNodos.AddRange(unHijo.Nodes);
                }
                return unosNodos;
            }
        }

        public INode<T> AddChild(T unDato)
        {
            NodeTree<T> unNodo = new NodeTree<T>();
            unNodo.Data = unDato;
            unNodo.padre = this;
            this.hijos.Add(unNodo);
            return unNodo;
        }
    }
}
