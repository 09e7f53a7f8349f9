namespace quadetor.Models
{
    /// <summary>
    /// A meter reading of a contract; the TMP_RELV_* fields hold the customer's own reading (its
    /// status 990 sent, 991 accepted, 992 rejected, and the photo). ORDRE, STATUT, STATUT_RELEVE,
    /// LabelMontant, IMAGE, IMAGE2 and COULEUR are set by the list that shows it.
    /// </summary>
    public class Releve
    {
        public int ORDRE { get; set; }
        public string STATUT { get; set; }
        public string STATUT_RELEVE { get; set; }
        public int NUM_RELEVE { get; set; }
        public string NOM_PERIODE { get; set; }
        public bool LabelMontant { get; set; }
        public string DATE_RELEVE { get; set; }
        public long INDEX_A { get; set; }
        public long CONSOMMATION { get; set; }
        public long INDEX_R { get; set; }
        public string IPM_RELEVE { get; set; }
        public string COS_PHI { get; set; }
        public string PA { get; set; }
        public long CONS_REA { get; set; }
        public string DATE_PF { get; set; }
        public string LIBELLE { get; set; }
        public int ID_CONTRAT { get; set; }
        public string NATRELEVE { get; set; }
        public string COMENT { get; set; }
        public string DATE_EMISSION { get; set; }
        public string NUM_FACTURE { get; set; }
        public string FACTURE_FAITE { get; set; }
        public long MONTANT { get; set; }
        public int TMP_RELV_STATUT { get; set; }
        public byte[] TMP_RELV_PHOTO { get; set; }
        public int TMP_RELV_NUM_RELEVE { get; set; }
        public string TMP_REVL_DATE_RELEVE { get; set; }
        public long TMP_RELV_NOUVEAU_INDEX { get; set; }
        public string TMP_RELV_COMMENT { get; set; }
        public string IMAGE { get; set; }
        public string IMAGE2 { get; set; }
        public string COULEUR { get; set; }
    }
}
