namespace PastRoller.Game
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// System.Collections.Generic.List extension methods.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Shuffles the list in place (Fisher-Yates).
        /// </summary>
        public static void Shuffle<T>(this List<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Shared.Next(i + 1);
                T value = list[i];
                list[i] = list[j];
                list[j] = value;
            }
        }
    }
}
