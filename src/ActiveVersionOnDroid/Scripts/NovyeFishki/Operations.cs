/*
 * Three logical operators, AND, OR and XOR, as enum values.
 */
namespace Helper
{
	public enum Operations
	{
		AND,
		OR,
		XOR
	}
}
