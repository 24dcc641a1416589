namespace i_KurierUPS
{
    /// <summary>
    /// Dane adresowe podmiotu (nadawcy, odbiorcy) w postaci oczekiwanej przez UPS
    /// </summary>
    public class _DaneAdresoweUPS
    {
        public string Contact { get; set; }
        public string Name { get; set; }
        public string Adres1 { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string CountryCode { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }
}
