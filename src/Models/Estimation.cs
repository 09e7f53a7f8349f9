namespace quadetor.Models
{
    /// <summary>
    /// The server's check of a meter index: MESSAGE is empty when the index is accepted, else the
    /// reason; CONSOMMATION (kWh) and MONTANT (DJF) estimate the bill since the last index.
    /// </summary>
    public class Estimation
    {
        public string MESSAGE { get; set; }
        public long CONSOMMATION { get; set; }
        public long MONTANT { get; set; }
    }
}
