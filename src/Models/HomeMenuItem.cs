namespace quadetor.Models
{
    /// <summary>
    /// The side menu's ids; MainPage.NavigateFromMenu keeps one page per id. HomeTabbed is the first
    /// page, the pages that need a contract send the user to Contrats, and MenuPage signs out on
    /// Deconnexion.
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
