namespace quadetor.Models
{
    /// <summary>
    /// A client's contract as the server sends it; IMAGE and COULEUR are set by the list that shows it.
    /// </summary>
    public class Contrats
    {
        public int NUM_CONTRAT { get; set; }
        public int PAYEUR { get; set; }
        public int POSITION { get; set; }
        public int UTILISATEUR { get; set; }
        public long SOLDE { get; set; }
        public string NOM { get; set; }
        public string PROCHAINE_RELEVE { get; set; }
        public int PS { get; set; }
        public string TARIF { get; set; }
        public string ADRESSE { get; set; }
        public string ADR_PHYSIQUE { get; set; }
        public string NUM_PL { get; set; }
        public string CODE_CPTEUR { get; set; }
        public string LIB_LONG { get; set; }
        public string IMAGE { get; set; }
        public string COULEUR { get; set; }
    }
}
