using Velledex.CCS.Common.Logging.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Velledex.CCS.Fdi.Core
{
	/// <summary>
	/// Class to represent a "Command List" item element.
	/// Command List is a composite data structure of an array of elements where each element contains the following elements:
	/// Command ID, Command #, Transaction #, Weight, List of indices
	/// </summary>
	/// <remarks>
	/// The <see cref="Equals(object)"/> and <see cref="GetHashCode"/> methods are implemented based on the command id and the transaction number.
	/// </remarks>
	public class CommandListElement : IFormattable
	{
		/// <summary>
		/// Only CommandId and TransactionNumber take part in equality; elements differing in
		/// number, weight or indices still compare equal.
		/// </summary>
		public uint CommandId { get; private set; }
		public uint CommandNumber { get; private set; }
		public uint TransactionNumber { get; private set; }
		public ushort Weight { get; private set; }
		public IEnumerable<CommandIndex> CommandIndices { get; private set; }

		/// <summary>
		/// Create a new instance.
		/// </summary>
		/// <param name="commandId">The id.</param>
		/// <param name="commandNumber">The number.</param>
		/// <param name="transactionNumber">The transaction number.</param>
		/// <param name="weight">The weight.</param>
		/// <param name="commandIndices">All <see cref="CommandIndex"/>.</param>
		public CommandListElement(uint commandId, uint commandNumber, uint transactionNumber, ushort weight, IEnumerable<CommandIndex> commandIndices)
		{
			CommandId = commandId;
			CommandNumber = commandNumber;
			TransactionNumber = transactionNumber;
			Weight = weight;
			// The sequence is kept by reference; GetIndicesDisplayText enumerates it when
			// formatting, so a null value throws there.
			CommandIndices = commandIndices;
		}

		public override bool Equals(object obj)
		{
			// Must stay in step with GetHashCode, which uses the same two fields.
			return obj is CommandListElement element && CommandId.Equals(element.CommandId) && TransactionNumber.Equals(element.TransactionNumber);
		}

		public override int GetHashCode()
		{
			// Casting uint to int in unchecked context reinterprets large values as negative
			// instead of throwing; e.g. CommandId 3 and TransactionNumber 5 give 3 ^ 5 = 6.
			// Swapped values hash alike, which is allowed.
			return unchecked(((int)CommandId) ^ ((int)TransactionNumber));
		}

		/// <summary>
		/// Format <see cref="CommandListElement"/> for logging.
		/// </summary>
		/// <param name="indentationCount">The amount of indentations to use.</param>
		/// <param name="formatter">the <see cref="IFormatter"/></param>
		/// <returns>the <see cref="CommandListElement"/> string representation for logging.</returns>
		public string Format(uint indentationCount, IFormatter formatter)
		{
			// indentationCount is passed on to the formatter.
			var indentation = formatter.GetIndentation(indentationCount);
			var format = "{0}CommandListElement [{1}, {2}, {3}, {4}, {5}]";
			// Output looks like "CommandListElement [1, 2, 3, 4, {a,b}]" behind the indentation;
			// indices use CommandIndex.ToString.
			return string.Format(format, indentation, CommandId, CommandNumber, TransactionNumber, Weight, GetIndicesDisplayText(CommandIndices));
		}

		/// <summary>
		/// Gets the display text for the command indices.
		/// </summary>
		/// <param name="commandIndices">The command indices to display.</param>
		/// <returns>command index display text</returns>
		private string GetIndicesDisplayText(IEnumerable<CommandIndex> commandIndices)
        {
			// Reuses an existing list to avoid enumerating twice, otherwise materialises once so
			// indexing works.
			var indices = commandIndices as IList<CommandIndex> ?? commandIndices.ToList();
			if (indices.Any())
			{
				var stringBuilder = new StringBuilder();
				stringBuilder.Append("{");
				// The first entry is written without a leading comma so the loop can prefix every
				// later one.
				stringBuilder.Append($"{indices[0]}");
				for (var index = 1; index < indices.Count(); index++)
				{
					stringBuilder.Append($",{indices[index]}");
				}
				stringBuilder.Append("}");
				return stringBuilder.ToString();
			}
			// An empty sequence yields this text instead of "{}".
			return "No Indices";
		}
	}
}
