/*
 * Hands out per-component ID strings drawn from one shared random number generator.
 */
namespace MusicUI.DalbedexComponents {
    public static class DalbedexUtils {
        static Random random = new Random();
        public static string GetUniqueID() {
            return random.Next().ToString();
        }
    }
}
