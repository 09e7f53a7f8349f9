// Stand-in for the utility's REST server, which can't be had here: a small ASP.NET Core minimal API
// over data.json, answering each call the app makes (see ../shared/PROJECT.md) with what it computes
// from that data. A sign-in issues a token; every call but login, dossier and api/item must carry it
// as its Authorization header. Changes (a reading sent) are kept in memory while it runs.
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;

namespace Api
{
    public static class Server
    {
        static readonly string[] Months = { "Jan", "Fév", "Mar", "Avr", "Mai", "Juin", "Juil", "Aoû", "Sep", "Oct", "Nov", "Déc" };

        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            if (builder.Configuration["urls"] == null)
                builder.WebHost.UseUrls("http://127.0.0.1:5000");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();

            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
            var tokens = new Dictionary<string, int>();
            var pdfFolder = Path.Combine(AppContext.BaseDirectory, "tmp_files");

            JsonArray Table(string name) => data[name].AsArray();
            IEnumerable<JsonNode> Rows(string name, string field, string value) => Table(name).Where(r => r[field]?.ToString() == value);
            IResult Answer(IEnumerable<JsonNode> rows) => Results.Text(new JsonObject { ["Data"] = new JsonArray(rows.Select(r => r.DeepClone()).ToArray()) }.ToJsonString(), "application/json");
            int? Client(HttpRequest request)
            {
                lock (tokens)
                    return tokens.TryGetValue(request.Headers.Authorization.ToString(), out var client) ? client : null;
            }
            JsonNode Contract(int client, string number) => Rows("CONTRATS", "NUM_CONTRAT", number).FirstOrDefault(c => (int)c["ID_CLIENT"] == client);
            List<JsonNode> Readings(string contract) => Rows("RELEVES", "NUM_CONTRAT", contract).OrderByDescending(r => (int)r["NUM_RELEVE"]).ToList();
            JsonNode WithBalance(JsonNode contract)
            {
                var copy = contract.DeepClone();
                copy["SOLDE"] = Rows("MOUVEMENTS", "NUM_CONTRAT", contract["NUM_CONTRAT"].ToString()).Sum(m => (long)m["DEBIT"] - (long)m["CREDIT"]);
                return copy;
            }

            var api = app.MapGroup("/api");

            api.MapPost("/login", (JsonObject body) =>
            {
                var client = Table("CLIENTS").FirstOrDefault(c => body["USERNAME"] != null && c["USERNAME"].ToString() == body["USERNAME"].ToString()
                                                               && body["PASSWORD"] != null && c["PASSWORD"].ToString() == body["PASSWORD"].ToString());
                if (client == null)
                    return Results.Unauthorized();
                var token = Guid.NewGuid().ToString("N");
                lock (tokens)
                    tokens[token] = (int)client["ID_CLIENT"];
                var answer = new JsonObject { ["TOKEN"] = token };
                foreach (var field in new[] { "ID_CLIENT", "NOM_CLIENT", "ADRESSE", "TEL", "EMAIL" })
                    answer[field] = client[field].DeepClone();
                return Answer(new[] { answer });
            });

            api.MapGet("/version", (HttpRequest request) =>
                Client(request) == null ? Results.Unauthorized() : Answer(new[] { new JsonObject { ["VERSION"] = data["VERSION"].DeepClone() } }));

            api.MapGet("/message", (HttpRequest request) =>
                Client(request) == null ? Results.Unauthorized() : Results.Content(data["MESSAGE"].ToString(), "text/html"));

            api.MapGet("/contrats", (HttpRequest request, int ID_CLIENT, string NUM_CONTRAT) =>
            {
                if (Client(request) is not int client)
                    return Results.Unauthorized();
                if (client != ID_CLIENT)
                    return Results.StatusCode(403);
                var contracts = Rows("CONTRATS", "ID_CLIENT", client.ToString());
                if (NUM_CONTRAT != null)
                    contracts = contracts.Where(c => c["NUM_CONTRAT"].ToString() == NUM_CONTRAT);
                return Answer(contracts.Select(WithBalance));
            });

            api.MapGet("/consos", (HttpRequest request, string NUM_CONTRAT) =>
            {
                if (Client(request) is not int client)
                    return Results.Unauthorized();
                if (Contract(client, NUM_CONTRAT) == null)
                    return Results.NotFound();
                var read = Readings(NUM_CONTRAT).Where(r => r["DATE_RELEVE"].ToString() != "").Select(r => (Period: r["NOM_PERIODE"].ToString().Split('/'), Conso: (int)r["CONSOMMATION"]));
                return Answer(read.GroupBy(r => r.Period[1]).OrderBy(y => y.Key).Select(year =>
                {
                    var months = year.GroupBy(r => int.Parse(r.Period[0])).OrderBy(m => m.Key).ToList();
                    return (JsonNode)new JsonObject
                    {
                        ["Annee"] = year.Key,
                        ["Mois2"] = new JsonArray(months.Select(m => (JsonNode)Months[m.Key - 1]).ToArray()),
                        ["Consos2"] = new JsonArray(months.Select(m => (JsonNode)m.Sum(r => r.Conso)).ToArray())
                    };
                }));
            });

            api.MapGet("/impayes", (HttpRequest request, string NUM_CONTRAT) =>
            {
                if (Client(request) is not int client)
                    return Results.Unauthorized();
                return Contract(client, NUM_CONTRAT) == null ? Results.NotFound() : Answer(Rows("MOUVEMENTS", "NUM_CONTRAT", NUM_CONTRAT));
            });

            api.MapGet("/view_releves", (HttpRequest request, string NUM_CONTRAT) =>
            {
                if (Client(request) is not int client)
                    return Results.Unauthorized();
                lock (data)
                    return Contract(client, NUM_CONTRAT) == null ? Results.NotFound() : Answer(Readings(NUM_CONTRAT));
            });

            api.MapGet("/estimation", (HttpRequest request, string NUM_CONTRAT, string COMPTEUR, string INDEX) =>
            {
                if (Client(request) is not int client)
                    return Results.Unauthorized();
                var contract = Contract(client, NUM_CONTRAT);
                if (contract == null)
                    return Results.NotFound();
                var last = Readings(NUM_CONTRAT).Where(r => r["DATE_RELEVE"].ToString() != "").Select(r => (long)r["INDEX_A"]).DefaultIfEmpty(0).Max();
                string message = "";
                long consumption = 0;
                if (!long.TryParse(INDEX, NumberStyles.None, CultureInfo.InvariantCulture, out var index))
                    message = "L'index saisi n'est pas un nombre.";
                else if (COMPTEUR != contract["CODE_CPTEUR"].ToString())
                    message = "Le compteur " + COMPTEUR + " n'est pas celui du contrat " + NUM_CONTRAT + ".";
                else if (index < last)
                    message = "L'index saisi (" + index + ") est inférieur au dernier index relevé (" + last + ").";
                else
                    consumption = index - last;
                var price = (long)Rows("TARIFS", "TARIF", contract["TARIF"].ToString()).First()["PRIX_KWH"];
                return Answer(new[] { new JsonObject { ["MESSAGE"] = message, ["CONSOMMATION"] = consumption, ["MONTANT"] = consumption * price } });
            });

            api.MapGet("/facturespdf", (HttpRequest request, string NUM_FACT) =>
            {
                if (Client(request) is not int client)
                    return Results.Unauthorized();
                var bill = Rows("MOUVEMENTS", "TRID", NUM_FACT).FirstOrDefault(m => (long)m["DEBIT"] > 0);
                var contract = bill == null ? null : Contract(client, bill["NUM_CONTRAT"].ToString());
                if (contract == null)
                    return Results.NotFound();
                Directory.CreateDirectory(pdfFolder);
                File.WriteAllBytes(Path.Combine(pdfFolder, NUM_FACT + ".pdf"), Pdf(new[]
                {
                    "Facture N° " + NUM_FACT, contract["NOM"] + " - " + contract["ADRESSE"], "Contrat N° " + contract["NUM_CONTRAT"] + " - Tarif " + contract["TARIF"],
                    bill["LIBELLE_TYPE_MVT"] + " du " + bill["TRDATE"], "Montant : " + bill["DEBIT"] + " DJF"
                }));
                return Results.Ok();
            });

            app.MapGet("/tmp_files/{name}", (string name) =>
            {
                var path = Path.Combine(pdfFolder, Path.GetFileName(name));
                return File.Exists(path) ? Results.File(path, "application/pdf") : Results.NotFound();
            });

            api.MapPost("/releve", (HttpRequest request, JsonObject body) =>
            {
                if (Client(request) is not int client)
                    return Results.Unauthorized();
                var contract = body["NUM_CONTRAT"]?.ToString();
                if (Contract(client, contract) == null)
                    return Results.NotFound();
                if (!long.TryParse(body["INDEX"]?.ToString(), out var index) || body["PHOTO"] == null)
                    return Results.BadRequest();
                lock (data)
                {
                    var reading = Readings(contract).First();
                    reading["TMP_RELV_STATUT"] = 990;
                    reading["TMP_RELV_NOUVEAU_INDEX"] = index;
                    reading["TMP_RELV_PHOTO"] = body["PHOTO"].ToString();
                    reading["TMP_REVL_DATE_RELEVE"] = DateTime.Now.ToString("dd/MM/yyyy");
                }
                return Results.Ok();
            });

            api.MapGet("/dossier", (string NUM_DOSSIER) => Answer(Rows("DOSSIERS", "NUM_DOSSIER", NUM_DOSSIER)));

            api.MapGet("/item", () => Answer(Table("ITEMS")));

            return app;
        }

        /// <summary>
        /// A one-page PDF holding the given lines.
        /// </summary>
        static byte[] Pdf(IEnumerable<string> lines)
        {
            var text = new StringBuilder("BT /F1 14 Tf 60 780 Td 22 TL");
            foreach (var line in lines)
                text.Append(" (" + line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") '");
            text.Append(" ET");
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }
    }
}
