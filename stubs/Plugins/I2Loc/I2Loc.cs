// Stand-in for I2 Localization (I2.Loc): the project imports the namespace and uses none of its members.
namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguage { get; set; }
    }
}
