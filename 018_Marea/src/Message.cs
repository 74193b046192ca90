using System;

namespace Marea
{
    /// <summary>
	/// Variable Description
	/// </summary>
    [Serializable]
	public class VariableDescription
    {
        /// <summary>
        /// Variable Name
        /// </summary>
        public string Name;

        /// <summary>
        /// Variable Description
        /// </summary>
        public string Description;

        /// <summary>
        /// Variable Type
        /// </summary>
        public string Type;
    }

    /// <summary>
	/// Event Description
	/// </summary>
    [Serializable]
	public class EventDescription
    {
        /// <summary>
        /// Event Name
        /// </summary>
        public string Name;

        /// <summary>
        /// Event Description
        /// </summary>
        public string Description;

        /// <summary>
        /// Event Type
        /// </summary>
        public string Type;

        public string Units;

        public string MinRange;

        public string MaxRange;
    }

    /// <summary>
    /// Message
    /// </summary>
    [Serializable]

	public class Message
    {
    }

    /// <summary>
    /// Publish Message
    /// </summary>
    [Serializable]
	public class Publish : Message
    {
        /// <summary>
        /// Name of variable/event
        /// </summary>
        public string name;

        /// <summary>
        /// Primitive (variable or event)
        /// </summary>
        public Primitive primitive;

        /// <summary>
        /// Control Address
        /// </summary>
        public TransportAddress control;

        public Publish() { }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Primitive name</param>
        /// <param name="primitive">Primitive</param>
        /// <param name="control">Control Address</param>
        public Publish(string name, Primitive primitive, TransportAddress control)
        {
            this.name = name;
            this.primitive = primitive;
            this.control = control;
        }
    }

    /// <summary>
    /// Discover Message
    /// </summary>
    [Serializable]
	public class Discover : Message
    {
        /// <summary>
        /// Name of variable/event
        /// </summary>
        public string name;

        /// <summary>
        /// Primitive (variable or event)
        /// </summary>
        public Primitive primitive;

        public Discover() { }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name of variable/event</param>
        /// <param name="primitive">Primitive (variable or event)</param>
       	public Discover(string name, Primitive primitive)
        {
            this.name = name;
            this.primitive = primitive;
        }
    }

    /// <summary>
    /// Unpublish Message
    /// </summary>
    [Serializable]
	public class Unpublish : Message
    {
        /// <summary>
        /// Name of variable/event
        /// </summary>
        public string name;

        /// <summary>
        /// Primitive (variable or event)
        /// </summary>
        public Primitive primitive;

        /// <summary>
        /// Control address
        /// </summary>
        public TransportAddress control;

        public Unpublish() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name of variable/event</param>
        /// <param name="primitive">Primitive (variable or event)</param>
        /// <param name="control">Control address</param>
      	public Unpublish(string name, Primitive primitive, TransportAddress control)
        {
            this.name = name;
            this.primitive = primitive;
            this.control = control;
        }
    }

    /// <summary>
    /// Subscribe Message
    /// </summary>
    [Serializable]
	public class Subscribe : Message
    {
        /// <summary>
        /// Name of variable/event
        /// </summary>
        public string name;

        /// <summary>
        /// Primitive (variable or event)
        /// </summary>
        public Primitive primitive;

        /// <summary>
        /// Control address to reply to
        /// </summary>
        public TransportAddress control;

        /// <summary>
        /// Data addresses offered by the subscriber, as opposed to the single control address used
        /// for replies.
        /// </summary>
        public TransportAddress[] data;

        public Subscribe() { }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name of variable/event</param>
        /// <param name="primitive">Primitive (variable or event)</param>
        /// <param name="control">Control address to reply to</param>
        public Subscribe(string name, Primitive primitive, TransportAddress control, TransportAddress[] data)
        {
            this.name = name;
            this.primitive = primitive;
            this.control = control;
            this.data = data;
        }
    }

    /// <summary>
    /// SubscribeACK message
    /// </summary>
    [Serializable]
	public class SubscribeACK : Message
    {
        /// <summary>
        /// PName of variable/event
        /// </summary>
        public string name;

        /// <summary>
        /// Primitive (variable or event)
        /// </summary>
        public Primitive primitive;

        /// <summary>
        /// Data address to send to the subscriber
        /// </summary>
        public TransportAddress data;

        public SubscribeACK() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name of variable/event</param>
        /// <param name="primitive">Primitive (variable or event)</param>
        /// <param name="data">Data address to send to the subscriber</param>
      	public SubscribeACK(string name, Primitive primitive, TransportAddress data)
        {
            this.name = name;
            this.primitive = primitive;
            this.data = data;
        }
    }

    /// <summary>
    /// DialogueError Message
    /// </summary>
    [Serializable]
	public class DialogueError : Message
    {
        /// <summary>
        /// Name of variable/event
        /// </summary>
        public string name;

        /// <summary>
        /// Primitive (variable or event)
        /// </summary>
        public Primitive primitive;

        /// <summary>
        /// Publisher control address
        /// </summary>
        public TransportAddress publisherControlAddress;

        public DialogueError() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name of variable/event</param>
        /// <param name="primitive">Primitive (variable or event)</param>
        /// <param name="publisherControlAddress">Publisher control address</param>
        public DialogueError(string name, Primitive primitive, TransportAddress publisherControlAddress)
        {
            this.name = name;
            this.primitive = primitive;
            this.publisherControlAddress = publisherControlAddress;
        }
    }

    /// <summary>
    /// Unsubscribe Message
    /// </summary>
    [Serializable]
	public class Unsubscribe : Message
    {
        /// <summary>
        /// Name of variable/event
        /// </summary>
        public string name;

        /// <summary>
        /// Primitive (variable or event)
        /// </summary>
        public Primitive primitive;

        /// <summary>
        /// Control address
        /// </summary>
        public TransportAddress control;

        /// <summary>
        /// Data address
        /// </summary>
        public TransportAddress data;

        public Unsubscribe() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name of variable/event</param>
        /// <param name="primitive">Primitive (variable or event)</param>
        /// <param name="control">Control address</param>
        /// <param name="data">Data address</param>
       	public Unsubscribe(string name, Primitive primitive, TransportAddress control, TransportAddress data)
        {
            this.name = name;
            this.primitive = primitive;
            this.control = control;
            this.data = data;
        }
    }
    
    /// <summary>
    /// Slow Data Message
    /// </summary>
    [Serializable]
	public class SlowData : Message
    {
        /// <summary>
        /// Name of variable/event
        /// </summary>
        public string name;

        /// <summary>
        /// Variable/Event value
        /// </summary>
        public object data;

        /// <summary>
        /// Primitive (variable or event)
        /// </summary>
        public Primitive primitive;

        public SlowData() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name of variable/event</param>
        /// <param name="data">Variable/event value</param>
        /// <param name="primitive">Primitive (variable or event)</param>
        public SlowData(string name, object data, Primitive primitive)
        {
            this.name = name;
            this.data = data;
            this.primitive = primitive;
        }
    }

    /// <summary>
    /// Call Function Message
    /// </summary>
    [Serializable]
	public class CallFunction : Message
    {
        /// <summary>
        /// Function Name
        /// </summary>
        public string function;

		/// <summary>
		/// Function parameters
		/// </summary>
        public object[] parameters;

        /// <summary>
        /// Number of invocation
        /// </summary>
        public int num_invocation;

        /// <summary>
        /// Call reply address
        /// </summary>
        public TransportAddress reply;

        public CallFunction() { }

        /// <summary>
        /// Call Constructor
        /// </summary>
        /// <param name="function"></param>
        /// <param name="parameters"></param>
        /// <param name="num_invocation"></param>
        /// <param name="reply"></param>
        public CallFunction(string function, object[] parameters, int num_invocation, TransportAddress reply)
        {
            this.function = function;

            this.parameters = parameters;

            // Lets a ReturnFunction be matched to its call when the same function is called more
            // than once.
            this.num_invocation = num_invocation;

            this.reply = reply;
        }
    }

    /// <summary>
    /// Return Message
    /// </summary>
    [Serializable]
    public class ReturnFunction : Message
    {
        /// <summary>
        /// Function name
        /// </summary>
        public string function;

        /// <summary>
        ///  Num_invocation
        /// </summary>
        public int num_invocation;

        /// <summary>
        /// Value of variable
        /// </summary>
        public object value;

        /// <summary>
        /// The parameterless constructors of these message classes leave every field null or zero;
        /// the code that creates or reads a message must fill them in.
        /// </summary>
        public ReturnFunction() { }
      
  /// <summary>
        /// Return Constructor
        /// </summary>
        /// <param name="function"></param>
        /// <param name="num_invocation"></param>
        /// <param name="value"></param>
        public ReturnFunction(string function, int num_invocation, object value)
        {
            this.function = function;

            this.num_invocation = num_invocation;

            this.value = value;
        }
    }
}
