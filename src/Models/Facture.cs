namespace quadetor.Models
{
    /// <summary>
    /// A movement of a contract's account: a bill, a payment or another kind (LIBELLE_TYPE_MVT).
    /// </summary>
    public class Facture
    {
        public long TRID { get; set; }
        public string LIBELLE_TYPE_MVT { get; set; }
        public string TRDATE { get; set; }
        public int NUM_CONTRAT { get; set; }
        public long DEBIT { get; set; }
        public long CREDIT { get; set; }
        public string IMAGE { get; set; }
        public string COULEUR { get; set; }
    }
}
