namespace quadetor.Models
{
    /// <summary>
    /// The side menu's ids; MainPage.NavigateFromMenu keeps one page per id. HomeTabbed is page 0,
    /// Contrats is 3 (the pages that need a contract call NavigateFromMenu(3)) and MenuPage signs out
    /// on 9.
    /// </summary>
    public enum MenuItemType
    {
        HomeTabbed = 0,
        Login = 1,
        ContactsWelnetor = 2,
        Contrats = 3,
        Profile = 4,
        About = 5,
        Deconnexion = 9
    }

    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
    }
}
