// Stand-in for the ISavable interface of the SaveGamePro asset: a value that saves and loads itself.
namespace BayatGames.SaveGamePro
{
    /// <summary>
    /// A value that SaveGame writes through OnWrite and reads back through OnRead.
    /// </summary>
    public interface ISavable
    {
        void OnWrite(Serialization.ISaveGameWriter writer);

        void OnRead(Serialization.ISaveGameReader reader);
    }
}
