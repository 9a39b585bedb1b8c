/*
 * Builds a data serialization service by hand from a fixed set of serializers and exposes it
 * through a settable property; reading the property before CreateWithoutContainer runs yields
 * null.
 */
namespace Velledex.CCS.Common.Data.Serialization.Bootstrapping
{
	using Velledex.CCS.Common.Data.Serialization.Implementation;
	using Velledex.CCS.Common.Data.Serialization.Interfaces;
	using Velledex.CCS.Common.DotNet.Interfaces;
	using System.Collections.Generic;

	public class SerializationBootstrapper
	{
		private IDataSerializationService dataSerializationService;

		public void CreateWithoutContainer(IDotNetWrapper dotNetWrapper)
		{
			// Only the reference identifier serializer takes the wrapper; the other four need no
			// arguments.
			IList<IDataSerializer> serializers = new List<IDataSerializer>
			{
				new ArithmeticUnitsSerializer(),
				new PrimitiveFloatingPointSerializer(),
				new PrimitiveNonFloatingPointSerializer(),
				new UndescribedUnitsSerializer(),
				new ReferenceIdentifierSerializer(dotNetWrapper)
			};

			this.DataSerializationService = new DataSerializationService(serializers);
		}

		/// <summary>
		/// The public setter lets a caller replace the instance built above.
		/// </summary>
		public IDataSerializationService DataSerializationService
		{
			get
			{
				return this.dataSerializationService;
			}
			set
			{
				this.dataSerializationService = value;
			}
		}
	}
}
