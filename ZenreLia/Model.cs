/*
 * Holds a named setting with both an integer and a string value.
 */
namespace ZenreLia
{
    public class Model
    {
        public string settingName { get; set; }

        public int settingValue { get; set; }

        public string stringsettingValue { get; set; }
    }
}
