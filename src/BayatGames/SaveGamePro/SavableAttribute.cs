namespace BayatGames.SaveGamePro
{
    using System;

    /// <summary>
    /// Include Field or Property on Save.
    /// </summary>
    [AttributeUsage (AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public sealed class SavableAttribute : Attribute
    {

    }

}
