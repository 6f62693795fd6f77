/*
 * Array filtering and search helpers, plus Base64 conversion between strings and byte buffers.
 */
using System;

namespace Quantum.Retimed.Util {
    public static class ArrayExtensions {
        /// <summary>
        /// Returns a new array of the items that match rejects, in their original order. The input
        /// is left untouched, and null stays null.
        /// </summary>
        public static T[] RemoveAll<T>(this T[] array, Func<T, bool> match) {
            if (array == null) {
                return null;
            }
            int count = 0;
            T[] result = new T[array.Length];
            foreach (T item in array) {
                if (!match(item)) {
                    result[count++] = item;
                }
            }
            Array.Resize(ref result, count);
            return result;
        }

        public static int IndexOf<T>(this T[] array, Func<T, bool> match) {
            for (int i = 0; i < array.Length; i++) {
                if (match(array[i])) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Named ToString but takes a length, so data.ToString(n) binds here and encodes the first
        /// n bytes.
        /// </summary>
        public static string ToString(this byte[] data, int length) => Convert.ToBase64String(data, 0, length);

        /// <summary>
        /// Copies at most target.Length decoded bytes; a shorter decode leaves the rest of target
        /// as it was.
        /// </summary>
        public static void ToByteArray(this string value, byte[] target) {
            byte[] bytes = Convert.FromBase64String(value);
            Array.Copy(bytes, target, Math.Min(bytes.Length, target.Length));
        }
    }
}
