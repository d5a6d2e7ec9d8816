using System;

namespace DalnoVex
{
	/// <summary>
	/// One node of the parse tree: a constant, a variable, an error, or a function of one, two
	/// or three child nodes.
	/// </summary>
	public class Node
	{
		public NodeType type;
		public double value;
		public string name;
		public Func fun;
		public Node first;
		public Node second;
		public Node third;

		public Node(NodeType type)
		{
			this.type=type;
		}
		public Node(Node first)
		{
			this.type=NodeType.fun1;
			this.first=first;
		}
		public Node(Node first,Node second)
		{
			this.type=NodeType.fun2;
			this.first=first;
			this.second=second;
		}
		public Node(Node first,Node second,Node third)
		{
			this.type=NodeType.fun3;
			this.first=first;
			this.second=second;
			this.third=third;
		}
	}
}
