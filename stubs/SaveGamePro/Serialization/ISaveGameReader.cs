// Stand-in for the ISaveGameReader interface of the SaveGamePro asset.
namespace BayatGames.SaveGamePro.Serialization
{
    /// <summary>
    /// Given to ISavable.OnRead; each Read returns the next value written, in order.
    /// </summary>
    public interface ISaveGameReader
    {
        T Read<T>();
    }
}
