using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq.Expressions;
using System.Xml.Serialization;
using SD.LLBLGen.Pro.ORMSupportClasses;


namespace DynamicDummyObjects.HelperClasses
{
		/// <summary>
	/// EntityCollection specialized producing instances for the dependency injection system, which injects the instance.
	/// </summary>
	[Serializable]
	public class EntityCollection : EntityCollectionNonGeneric
	{
		/// <summary>CTor</summary>
		public EntityCollection() : base() {}

		/// <summary>CTor</summary>
		/// <param name="entityFactoryToUse">Entity factory to use.</param>
		public EntityCollection(IEntityFactory2 entityFactoryToUse) : base(entityFactoryToUse) { }

		/// <summary>Deserialization constructor for the member field infrastructure.</summary>
		/// <param name="info">the info</param>
		/// <param name="context">the context</param>
		protected EntityCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
	}
			/// <summary>
	/// EntityCollection specialized producing instances for the dependency injection system, which injects the instance.
	/// </summary>
	[Serializable]
	public class EntityCollection<TEntity> : EntityCollectionBase2<TEntity> where TEntity : EntityBase2, IEntity2
	{
		/// <summary>CTor</summary>
		public EntityCollection() : base((IEntityFactory2)null) {}

		/// <summary>CTor</summary>
		/// <param name="entityFactoryToUse">Entity factory to use.</param>
		public EntityCollection(IEntityFactory2 entityFactoryToUse) : base(entityFactoryToUse) {}

		/// <summary>CTor</summary>
		/// <param name="initialContents">the initial contents for this collection, which are added to the collection's elements.</param>
		/// <remarks>no tracking done (entity collections are sets). Pass null for initialContents to create an empty collection.</remarks>
		public EntityCollection(IList<TEntity> initialContents) : base(initialContents) {}

		/// <summary>Deserialization constructor for the member field infrastructure.</summary>
		/// <param name="info">the info</param>
		/// <param name="context">the context</param>
		protected EntityCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
	}
}
