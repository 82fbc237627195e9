// Stand-in for the game's server. It listens on 127.0.0.1 at GAME_SERVER_PORT and takes the client's
// ".../v3.php?req=<SQL>&time=..&hash=.." requests by GET (or req in a POST form), as a web server or as
// the HTTP proxy that the client's http_proxy names. It runs the SQL on PostgreSQL (GAME_DB), binding the
// values v1, v2, ... that the request carries to the placeholders $1, $2, ..., and answers with the column
// names on the first line and a line for each row, tab-separated; an error gives an empty body.
// It does not check the hash. The client's HTTPS requests to the game's server address come as a CONNECT to that
// host, which is answered over TLS with a certificate that the stand-in makes itself (which the engine stand-in accepts).
// It also stands in for the spreadsheet host that the client's catalogues download from: a CONNECT to that host
// is answered the same way, and the two published sheets are served from the tab-separated files in Sheets/.
// Any other request gets 404.
using System.Globalization;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Npgsql;

var port = int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "8765");
var db = Environment.GetEnvironmentVariable("GAME_DB") ?? "Host=127.0.0.1;Username=postgres;Password=postgres;Database=game";
using var source = NpgsqlDataSource.Create(db);
// The published sheets, by the id in their address, and the certificates of the game's server and of the host that publishes them.
const string sheetHost = "docs.google.com", gameHost = "game-server.example";
var sheets = new Dictionary<string, string> { ["YOUR_TANK_PARAMS_SPREADSHEET_ID"] = "TankParams.tsv", ["YOUR_TECHNOLOGIES_SPREADSHEET_ID"] = "Technologies.tsv" };
var certificates = new[] { sheetHost, gameHost }.ToDictionary(host => host + ":443", MakeCertificate);
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"Game server on 127.0.0.1:{port}");
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Serve(client));
}

async Task Serve(TcpClient client)
{
    using (client)
    {
        try
        {
            Stream stream = client.GetStream();
            var (method, target, headers, body) = await ReadRequest(stream);
            if (method == null) return;
            if (method == "CONNECT" && certificates.TryGetValue(target, out var certificate))
            {
                await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                var tls = new SslStream(stream);
                await tls.AuthenticateAsServerAsync(certificate);
                stream = tls;
                var host = target;
                (method, target, headers, body) = await ReadRequest(stream);
                if (method == null) return;
                if (host == sheetHost + ":443")
                {
                    var parts = target.Split('/');
                    var sheet = parts.Length > 4 && parts[1] == "spreadsheets" && sheets.TryGetValue(parts[4], out var file) ? Path.Combine(AppContext.BaseDirectory, "Sheets", file) : null;
                    if (sheet == null) await Answer(stream, 404, "");
                    else await Answer(stream, 200, await File.ReadAllTextAsync(sheet));
                    return;
                }
            }
            var uri = target.StartsWith("http") ? new Uri(target) : new Uri("http://localhost" + target);
            if (method == "CONNECT" || !uri.AbsolutePath.EndsWith("/v3.php"))
            {
                await Answer(stream, 404, "");
                return;
            }
            var form = Parse(uri.Query.TrimStart('?'));
            if (method == "POST") foreach (var pair in Parse(body)) form[pair.Key] = pair.Value;
            await Answer(stream, 200, form.TryGetValue("req", out var sql) ? await Run(sql, form) : "");
        }
        catch (Exception e)
        {
            Console.WriteLine("Request failed: " + e.Message);
        }
    }
}

async Task<string> Run(string sql, Dictionary<string, string> form)
{
    try
    {
        await using var command = source.CreateCommand(sql);
        for (int i = 1; form.TryGetValue("v" + i, out var value); i++) command.Parameters.Add(new NpgsqlParameter { Value = value });
        await using var reader = await command.ExecuteReaderAsync();
        var result = new StringBuilder();
        result.Append(string.Join('\t', Enumerable.Range(0, reader.FieldCount).Select(reader.GetName))).Append('\n');
        while (await reader.ReadAsync())
            result.Append(string.Join('\t', Enumerable.Range(0, reader.FieldCount).Select(i => Format(reader.GetValue(i))))).Append('\n');
        return result.ToString();
    }
    catch (Exception e)
    {
        Console.WriteLine("SQL failed: " + e.Message + " in: " + sql);
        return "";
    }
}

static string Format(object value) => value switch
{
    DBNull => "",
    bool b => b ? "t" : "f",
    DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
    IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
    _ => value.ToString().Replace('\t', ' ').Replace('\n', ' ')
};

static Dictionary<string, string> Parse(string query)
{
    var result = new Dictionary<string, string>();
    foreach (var part in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
    {
        var i = part.IndexOf('=');
        var key = Uri.UnescapeDataString((i < 0 ? part : part[..i]).Replace('+', ' '));
        result[key] = i < 0 ? "" : Uri.UnescapeDataString(part[(i + 1)..].Replace('+', ' '));
    }
    return result;
}

// A self-signed certificate for the host, marked as the stand-in's own (O=Game server stand-in).
static X509Certificate2 MakeCertificate(string host)
{
    using var key = RSA.Create(2048);
    var request = new CertificateRequest($"CN={host}, O=Game server stand-in", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    var names = new SubjectAlternativeNameBuilder();
    names.AddDnsName(host);
    request.CertificateExtensions.Add(names.Build());
    using var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
    return X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
}

static async Task<(string, string, Dictionary<string, string>, string)> ReadRequest(Stream stream)
{
    var buffer = new List<byte>();
    var one = new byte[1];
    while (!(buffer.Count >= 4 && buffer[^1] == '\n' && buffer[^2] == '\r' && buffer[^3] == '\n' && buffer[^4] == '\r'))
    {
        if (await stream.ReadAsync(one) == 0) return (null, null, null, null);
        buffer.Add(one[0]);
    }
    var lines = Encoding.ASCII.GetString(buffer.ToArray()).Split("\r\n");
    var first = lines[0].Split(' ');
    var headers = lines.Skip(1).Where(l => l.Contains(':')).ToDictionary(l => l[..l.IndexOf(':')].Trim().ToLowerInvariant(), l => l[(l.IndexOf(':') + 1)..].Trim());
    var body = "";
    if (headers.TryGetValue("content-length", out var length) && int.Parse(length) > 0)
    {
        var data = new byte[int.Parse(length)];
        int read = 0;
        while (read < data.Length) read += await stream.ReadAsync(data.AsMemory(read));
        body = Encoding.UTF8.GetString(data);
    }
    return (first[0], first[1], headers, body);
}

static async Task Answer(Stream stream, int status, string body)
{
    var bytes = Encoding.UTF8.GetBytes(body);
    var head = $"HTTP/1.1 {status} {(status == 200 ? "OK" : "Not Found")}\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n";
    await stream.WriteAsync(Encoding.ASCII.GetBytes(head));
    await stream.WriteAsync(bytes);
}
