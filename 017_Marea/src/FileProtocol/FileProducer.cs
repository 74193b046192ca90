namespace Marea.FileProtocol
{
    /// <summary>
    /// A publisher of a file, local (LocalFileProducer) or on another node (RemoteFileProducer).
    /// </summary>
    public abstract class FileProducer
    {
    }

    /// <summary>
    /// A consumer of a file, local (LocalFileConsumer) or on another node (RemoteFileConsumer).
    /// </summary>
    public abstract class FileConsumer
    {
    }
}
