using System;

namespace Marea
{
	/// <summary>
	/// Subscription
	/// </summary>
	[Serializable]
	public class Subscription
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Subscription() { }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="subscriber"></param>
		/// <param name="subscribed"></param>
		/// <param name="primitive"></param>
		/// <param name="primitiveName"></param>
		/// <param name="node"></param>
		public Subscription(string subscriber, string subscribed, Primitive primitive, string primitiveName, string node)
		{
			// All fields are private and no accessor is shown, so their values are visible only
			// through serialization.
			this.subscribed = subscribed;

			this.subscriber = subscriber;

			this.primitive = primitive;

			this.primitiveName = primitiveName;

			this.node = node;
		}

		

		/// <summary>
		///  Name of the service with a primitive that is subscribed
		/// </summary>
		private string subscriber;

		/// <summary>
		/// Name of the service with a primitive that has a subscribed 
		/// to another primitive in a remote service
		/// </summary>
		private string subscribed;

		/// <summary>
		/// Variable or Event
		/// </summary>
		private Primitive primitive;

		/// <summary>
		/// Name of the Variable or Event
		/// </summary>
		private string primitiveName;

		/// <summary>
		/// Node where the subcription resides
		/// </summary>
		private string node;
	}
}
