namespace Bentley.MstnPlatformNET.MaterialControl
{
    /// <summary>
    /// Implemented by the user of a MaterialSpecificationControl, to be told when a selection is made.
    /// </summary>
    public interface IMaterialControlUser
    {
        /// <summary>
        /// Called when the user has made a selection: a material, removal, or an override button.
        /// </summary>
        void Finished();
    }
}
