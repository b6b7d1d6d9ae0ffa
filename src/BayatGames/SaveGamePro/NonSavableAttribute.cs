namespace BayatGames.SaveGamePro
{
    using System;

    /// <summary>
    /// Ignore Property or Field on Save.
    /// </summary>
    [AttributeUsage (AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public sealed class NonSavableAttribute : Attribute
    {

    }

}
