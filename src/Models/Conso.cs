namespace quadetor.Models
{
    /// <summary>
    /// One year of a contract's consumption: the month names and the kWh of each month.
    /// </summary>
    public class Conso
    {
        public string Annee { get; set; }
        public string[] Mois2 { get; set; }
        public int[] Consos2 { get; set; }
    }
}
