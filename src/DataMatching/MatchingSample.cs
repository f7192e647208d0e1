namespace MatchEngineSample
{
    public static class MatchingSample
    {
        /// <summary>
        /// Everything already in the folder is deleted recursively.
        /// </summary>
        public static void CreateOrClearFolder(string folder)
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
        }
    }
}
