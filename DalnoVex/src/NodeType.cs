/*
 * Tags each parse-tree node as constant, variable, function of one to three arguments, or error.
 */
namespace DalnoVex
{
	public enum NodeType{
		constant,
		var,
		fun1,
		fun2,
		fun3,
		error
	}
}
