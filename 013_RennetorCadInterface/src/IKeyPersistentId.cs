namespace Rennetor.CadInterface
{
    public interface IKeyPersistentId
    {
        /// <summary>
        /// Gets the persistent ID.
        /// </summary>
        /// <returns>Persistent ID.</returns>
        string GetPersistentId();

        /// <summary>
        /// Sets the persistent ID.
        /// </summary>
        /// <param name="persistentId">The persistent ID.</param>
        void SetPersistentId(string persistentId);

        /// <summary>
        /// Gets whether the object is matched.
        /// </summary>
        /// <returns>True if matched, false otherwise.</returns>
        bool GetIsMatched();

        /// <summary>
        /// Sets whether the object is matched.
        /// </summary>
        /// <param name="isMatched">True if matched, false otherwise.</param>
        void SetIsMatched(bool isMatched);
    }
}
