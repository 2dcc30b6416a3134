// Caller entities for the helper tests: an adapter order line that is ISortable (its Quantity is its
// position) and ICalculatedFields (calculated Label), with its helper fields class; and a small
// self-servicing ISortable entity with a short Rank field, its factory and collection; and an adapter
// ISortable entity with a double Weight field.
using System;
using System.Runtime.Serialization;
using SD.LLBLGen.Pro.ORMSupportClasses;
using TorleVio.Framework.LLBLGen;
using TorleVio.Framework.LLBLGen.Helpers;
using TorleVio.Tests.Entities.EntityClasses;
using TorleVio.Tests.Entities.HelperClasses;
using TorleVio.Tests.Helpers.EntityClasses;

namespace TorleVio.Tests.Helpers.EntityClasses
{
	[Serializable]
	public class RankedLineEntity : OrderLineEntity, ISortable, ICalculatedFields
	{
		public RankedLineEntity() { }

		protected RankedLineEntity(SerializationInfo info, StreamingContext context) : base(info, context) { }

		public string Label { get { return Quantity + " x " + Product; } }
		public IEntityFieldCore SortOrder { get { return Fields["Quantity"]; } }
		public ICalculatedFieldsContainer GetCalculatedFieldsContainer() { return new CalculatedFieldsContainer<RankedLineEntity>(this); }
		protected override IEntityFactory2 CreateEntityFactory() { return new EntityFactory<RankedLineEntity>(); }
	}

	[Serializable]
	public class WeightedLineEntity : CommonEntityBase, ISortable
	{
		public WeightedLineEntity() : base("WeightedLineEntity") { }

		public double? Weight { get { return (double?)GetValue(1, false); } set { SetValue(1, value); } }
		public IEntityFieldCore SortOrder { get { return Fields["Weight"]; } }
		protected override IEntityFactory2 CreateEntityFactory() { return new EntityFactory<WeightedLineEntity>(); }
	}

	[Serializable]
	public class StepEntity : EntityBase, ISortable
	{
		public StepEntity() : base("StepEntity", new EntityFields(new IFieldInfo[] {
			new FieldInfo("Id", "Step", typeof(Guid), true, false, false, false, 0, 0, 0, 0),
			new FieldInfo("Rank", "Step", typeof(short), false, false, false, true, 1, 0, 0, 0) }))
		{
			Fields[0].CurrentValue = Guid.NewGuid();
		}

		public short? Rank { get { return (short?)GetValue(1); } set { SetValue(1, value); } }
		public IEntityFieldCore SortOrder { get { return Fields["Rank"]; } }
		protected override IEntityFactory CreateEntityFactory() { return new StepFactory(); }
	}

	public class StepCollection : EntityCollectionBase<StepEntity>
	{
		public StepCollection() : base(new StepFactory()) { }
	}

	public class StepFactory : IEntityFactory
	{
		public string ForEntityName { get { return "StepEntity"; } }
		public IEntity Create() { return new StepEntity(); }
		IEntityCore IEntityFactoryCore.Create() { return Create(); }
		public IEntityCollection CreateEntityCollection() { return new StepCollection(); }
	}
}

namespace TorleVio.Tests.Helpers.HelperClasses
{
	/// <summary>The helper fields of RankedLineEntity: a persisted field and the calculated Label.</summary>
	public class RankedLineFields
	{
		static RankedLineFields()
		{
			FieldsHelper.AutomaticallyCreateCalculatedFields(typeof(RankedLineFields));
		}

		public static EntityProperty Label;
		public static EntityField2 Quantity { get { return FieldInfoProvider.Field("OrderLineEntity", "Quantity"); } }
	}
}
