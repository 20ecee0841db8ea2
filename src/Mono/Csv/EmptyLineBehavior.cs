/*
 * Options for how a CSV reader handles an empty input line.
 */
namespace Mono.Csv
{
	public enum EmptyLineBehavior
	{
		NoColumns,
		EmptyColumn,
		Ignore,
		EndOfFile
	}
}
