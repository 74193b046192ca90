/*
 * Serializable messages for gateways: one wraps another Message, and two carry a control and an id
 * transport address. The parameterless constructors are what XmlSerializer needs.
 */
namespace Marea
{
[System.Serializable]
public class GatewayMessage : Message
{
    /// <summary>
    /// Typed as Message, so the serializer must know its concrete class.
    /// </summary>
    public Message m;
    
    public GatewayMessage() 
    {
    }
    
    public GatewayMessage(Message message) 
    {
        m = message;
    }
}

[System.Serializable]
public class GatewayDiscover:Message
{
    public TransportAddress control;
    public TransportAddress id;
    
    public GatewayDiscover() 
    {
    }

    public GatewayDiscover(TransportAddress control, TransportAddress id) 
    {
        this.control = control;
        this.id = id;
    }
}


[System.Serializable]
public class GatewayPublish:Message
{
    public TransportAddress control;
    public TransportAddress id;
    
    public GatewayPublish() 
    {
    }
    
    public GatewayPublish(TransportAddress control, TransportAddress id) 
    {
        this.control = control;
        this.id = id;
    }
}


}
