// Stand-in for the ISaveGameWriter interface of the SaveGamePro asset.
namespace BayatGames.SaveGamePro.Serialization
{
    /// <summary>
    /// Given to ISavable.OnWrite; each Write adds one value, in order.
    /// </summary>
    public interface ISaveGameWriter
    {
        void Write<T>(T value);
    }
}
