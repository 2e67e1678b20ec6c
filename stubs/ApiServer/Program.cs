// Stand-in for the shop's real backend server, which can't be had here: in-memory state loaded from seed.json, every answer computed from it.
using System.Text.Json;
using System.Text.Json.Serialization;

var builder = WebApplication.CreateBuilder(args);
if (builder.Configuration["urls"] is null) builder.WebHost.UseUrls("http://127.0.0.1:8004");
var json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };
// Null fields are left out, so a contract in a list carries no instalment, payment or mandate lists.
builder.Services.ConfigureHttpJsonOptions(o =>
{
    o.SerializerOptions.PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower;
    o.SerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
});
var app = builder.Build();

var db = JsonSerializer.Deserialize<Db>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), json)!;
// The release's version and force flag can be overridden: --release-version 9.9.9 --force-update true
db.Release.Version = builder.Configuration["release-version"] ?? db.Release.Version;
db.Release.ForceUpdate = bool.TryParse(builder.Configuration["force-update"], out var force) ? force : db.Release.ForceUpdate;
var tokens = new Dictionary<string, int>();
var reports = new List<object>();
var gate = new SemaphoreSlim(1);
app.Use(async (ctx, next) => { await gate.WaitAsync(); try { await next(); } finally { gate.Release(); } });

IResult Error(int status, string message) => Results.Json(new { message }, statusCode: status);
User? Auth(HttpRequest r)
{
    var h = r.Headers.Authorization.ToString();
    return h.StartsWith("Bearer ") && tokens.TryGetValue(h[7..], out var id) ? db.Users.First(u => u.Id == id) : null;
}
Tenant TenantOf(User u) => db.Tenants.First(t => t.Id == u.TenantId);
string? BlockReason(Tenant t) => t.Status switch
{
    "suspended" => "suspended",
    "expired" => "expired",
    "trial" when t.TrialEndsAt < DateTime.UtcNow => "trial_expired",
    "active" when t.SubscriptionEndsAt < DateTime.UtcNow => "expired",
    _ => null
};
int NextId(IEnumerable<int> ids) => ids.DefaultIfEmpty(0).Max() + 1;
bool Settled(Installment i) => i.Status is "paid" or "paid_late";
object CustomerOut(Customer c)
{
    var contracts = db.Contracts.Where(k => k.CustomerId == c.Id).ToList();
    var debt = contracts.Sum(k => k.TotalAmount);
    var collected = contracts.Sum(k => k.PaidAmount);
    c.Stats = new
    {
        ContractsCount = contracts.Count,
        AllCompleted = contracts.Count > 0 && contracts.All(k => k.Status == "completed"),
        TotalDebt = debt,
        TotalCollected = collected,
        Remaining = debt - collected,
        HasOverdue = contracts.SelectMany(k => k.Installments).Any(i => !Settled(i) && i.DueDate < DateTime.Today),
        NextDebitDate = contracts.Where(k => k.PaymentMethod == "auto_debit").SelectMany(k => k.Installments)
            .Where(i => !Settled(i)).Select(i => (DateTime?)i.DueDate).Min(),
        PaymentMethods = contracts.Select(k => k.PaymentMethod).Distinct()
    };
    return c;
}
object ContractOut(Contract k, bool withLists) => new
{
    k.Id, k.ContractNumber, k.CustomerId, k.ProductName, k.TotalAmount, k.PaidAmount,
    RemainingAmount = k.TotalAmount - k.PaidAmount, k.InstallmentAmount, k.InstallmentsCount, k.PaymentMethod, k.Status, k.StartDate,
    Installments = withLists ? k.Installments.Select(i => new
    {
        i.Id, i.InstallmentNumber, i.DueDate, i.Amount, i.PaidAmount, i.PaidAt,
        Status = i.Status == "pending" && i.DueDate < DateTime.Today ? "overdue" : i.Status
    }) : null,
    Payments = withLists ? k.Payments : null,
    Mandates = withLists ? k.Mandates : null
};
string? CustomerInvalid(Customer c) =>
    string.IsNullOrWhiteSpace(c.NameAr) || string.IsNullOrWhiteSpace(c.Phone) ? "الاسم بالعربية ورقم الهاتف مطلوبان" : null;

var api = app.MapGroup("/api");
api.MapGet("/health", () => new { status = "ok" });

api.MapGet("/app-version/check", (HttpRequest r, string? current_version) =>
{
    var latest = Version.Parse(db.Release.Version);
    var available = !Version.TryParse(current_version, out var current) || latest > current;
    return new
    {
        update_available = available,
        latest_version = db.Release.Version,
        force_update = db.Release.ForceUpdate,
        changelog_ar = db.Release.ChangelogAr,
        download_url = $"{r.Scheme}://{r.Host}/download/{db.Release.File}"
    };
});
app.MapGet("/download/{file}", (string file) =>
{
    var path = Path.Combine(AppContext.BaseDirectory, "files", Path.GetFileName(file));
    return File.Exists(path) ? Results.File(path, "application/octet-stream") : Error(404, "الملف غير موجود");
});

api.MapPost("/register", (RegisterBody b) =>
{
    if (string.IsNullOrWhiteSpace(b.TenantName) || string.IsNullOrWhiteSpace(b.Name) ||
        string.IsNullOrWhiteSpace(b.Email) || string.IsNullOrWhiteSpace(b.Password))
        return Error(422, "اسم المحل والاسم والبريد وكلمة المرور كلها حقول مطلوبة");
    if (b.Password.Length < 8) return Error(422, "كلمة المرور يجب أن تكون 8 أحرف على الأقل");
    if (db.Owners.Any(o => o.Email.Equals(b.Email, StringComparison.OrdinalIgnoreCase)))
        return Error(422, "البريد الإلكتروني مستعمل من قبل");

    var owner = new Owner { Id = NextId(db.Owners.Select(o => o.Id)), Name = b.Name, Email = b.Email, Password = b.Password };
    var tenant = new Tenant
    {
        Id = NextId(db.Tenants.Select(t => t.Id)), OwnerId = owner.Id, Name = b.TenantName, Status = "trial",
        TrialEndsAt = DateTime.UtcNow.AddDays(14), ActivationKey = Guid.NewGuid().ToString("N")[..16].ToUpperInvariant(),
        Settings = new Settings
        {
            ShopName = b.TenantName, OwnerName = b.Name, CompanyPhone = b.Phone, CompanyAddress = b.ShopAddress,
            BusinessDescription = b.BusinessDescription, PostalCcpAccount = b.PostalCcpAccount, PostalCcpKey = b.PostalCcpKey,
            PostalDebitDay = b.PostalDebitDay ?? 1
        }
    };
    db.Owners.Add(owner);
    db.Tenants.Add(tenant);
    db.Users.Add(new User
    {
        Id = NextId(db.Users.Select(u => u.Id)), TenantId = tenant.Id, Name = b.Name, Username = b.Email, Email = b.Email,
        Phone = b.Phone, Password = b.Password, Role = "owner"
    });
    return Results.Json(new
    {
        message = "تم إنشاء المحل",
        tenant = new { id = tenant.Id, name = tenant.Name, name_ar = tenant.Name, activation_key = tenant.ActivationKey, trial_ends_at = tenant.TrialEndsAt }
    }, statusCode: 201);
});

api.MapPost("/auth/owner-login", (LoginBody b) =>
{
    var owner = db.Owners.FirstOrDefault(o => o.Email.Equals(b.Email ?? "", StringComparison.OrdinalIgnoreCase) && o.Password == b.Password);
    if (owner is null) return Error(401, "البريد الإلكتروني أو كلمة المرور غير صحيحة");
    return Results.Json(db.Tenants.Where(t => t.OwnerId == owner.Id).Select(t => new
    {
        owner_id = owner.Id, tenant_id = t.Id, tenant_name = t.Name, activation_key = t.ActivationKey, status = t.Status,
        trial_ends_at = t.TrialEndsAt, subscription_ends_at = t.SubscriptionEndsAt,
        company_address = t.Settings.CompanyAddress, company_phone = t.Settings.CompanyPhone,
        blocked = BlockReason(t) is not null, block_reason = BlockReason(t)
    }));
});
api.MapGet("/tenant/users", (int tenant_id) => db.Users.Where(u => u.TenantId == tenant_id).Select(u => new
{
    u.Id, u.Name, u.Username, u.Role, Avatar = (string?)null, AvatarUrl = (string?)null, u.IsActive
}));
api.MapPost("/auth/login", (LoginBody b) =>
{
    var user = db.Users.FirstOrDefault(u => u.TenantId == b.TenantId && u.Username == b.Username && u.Password == b.Password && u.IsActive);
    if (user is null) return Error(401, "اسم المستخدم أو كلمة المرور غير صحيحة");
    if (BlockReason(TenantOf(user)) is { } reason)
        return Error(403, reason == "trial_expired" ? "انتهت الفترة التجريبية لهذا المحل" : "هذا المحل محجوب");
    var token = Guid.NewGuid().ToString("N");
    tokens[token] = user.Id;
    return Results.Json(new
    {
        token,
        user = new { user.Id, user.Name, user.Username, user.Email, user.Phone, Roles = new[] { user.Role }, AvatarUrl = (string?)null, user.IsActive }
    });
});
api.MapPost("/auth/logout", (HttpRequest r) =>
{
    if (Auth(r) is null) return Error(401, "غير مصرح");
    tokens.Remove(r.Headers.Authorization.ToString()[7..]);
    return Results.Json(new { message = "تم تسجيل الخروج" });
});

api.MapGet("/customers", (HttpRequest r) =>
    Auth(r) is { } u ? Results.Json(db.Customers.Where(c => c.TenantId == u.TenantId).Select(CustomerOut)) : Error(401, "غير مصرح"));
api.MapPost("/customers", (HttpRequest r, Customer c) =>
{
    if (Auth(r) is not { } u) return Error(401, "غير مصرح");
    if (CustomerInvalid(c) is { } invalid) return Error(422, invalid);
    c.Id = NextId(db.Customers.Select(x => x.Id));
    c.TenantId = u.TenantId;
    db.Customers.Add(c);
    return Results.Json(CustomerOut(c), statusCode: 201);
});
api.MapPut("/customers/{id:int}", (HttpRequest r, int id, Customer c) =>
{
    if (Auth(r) is not { } u) return Error(401, "غير مصرح");
    var old = db.Customers.FirstOrDefault(x => x.Id == id && x.TenantId == u.TenantId);
    if (old is null) return Error(404, "العميل غير موجود");
    if (CustomerInvalid(c) is { } invalid) return Error(422, invalid);
    (c.Id, c.TenantId, c.PhotoUrl, c.NationalIdPhotoUrl) = (id, u.TenantId, old.PhotoUrl, old.NationalIdPhotoUrl);
    db.Customers[db.Customers.IndexOf(old)] = c;
    return Results.Json(CustomerOut(c));
});
api.MapDelete("/customers/{id:int}", (HttpRequest r, int id) =>
{
    if (Auth(r) is not { } u) return Error(401, "غير مصرح");
    var c = db.Customers.FirstOrDefault(x => x.Id == id && x.TenantId == u.TenantId);
    if (c is null) return Error(404, "العميل غير موجود");
    db.Customers.Remove(c);
    db.Contracts.RemoveAll(k => k.CustomerId == id);
    return Results.Json(new { message = "تم حذف العميل" });
});

bool OwnsContract(User u, Contract k) => db.Customers.Any(c => c.Id == k.CustomerId && c.TenantId == u.TenantId);
api.MapGet("/contracts", (HttpRequest r, int customer_id) =>
    Auth(r) is { } u
        ? Results.Json(db.Contracts.Where(k => k.CustomerId == customer_id && OwnsContract(u, k)).Select(k => ContractOut(k, false)))
        : Error(401, "غير مصرح"));
api.MapGet("/contracts/{id:int}", (HttpRequest r, int id) =>
{
    if (Auth(r) is not { } u) return Error(401, "غير مصرح");
    var k = db.Contracts.FirstOrDefault(x => x.Id == id && OwnsContract(u, x));
    return k is null ? Error(404, "العقد غير موجود") : Results.Json(ContractOut(k, true));
});

api.MapGet("/tenant/settings", (HttpRequest r) =>
    Auth(r) is { } u ? Results.Json(TenantOf(u).Settings) : Error(401, "غير مصرح"));
api.MapPut("/tenant/settings", (HttpRequest r, Settings s) =>
{
    if (Auth(r) is not { } u) return Error(401, "غير مصرح");
    if (string.IsNullOrWhiteSpace(s.ShopName)) return Error(422, "اسم المحل مطلوب");
    TenantOf(u).Settings = s;
    return Results.Json(s);
});
api.MapGet("/tenant/info", (HttpRequest r) =>
{
    if (Auth(r) is not { } u) return Error(401, "غير مصرح");
    var t = TenantOf(u);
    return Results.Json(new { tenant_name = t.Name, status = t.Status, trial_ends_at = t.TrialEndsAt, subscription_ends_at = t.SubscriptionEndsAt });
});

api.MapPost("/error-report", (JsonElement report) =>
{
    reports.Add(report);
    Console.WriteLine($"error-report #{reports.Count}: {report}");
    return Results.Json(new { message = "تم استلام التقرير" });
});

app.Run();

class Db
{
    public Release Release { get; set; } = new();
    public List<Owner> Owners { get; set; } = [];
    public List<Tenant> Tenants { get; set; } = [];
    public List<User> Users { get; set; } = [];
    public List<Customer> Customers { get; set; } = [];
    public List<Contract> Contracts { get; set; } = [];
}
class Release { public string Version { get; set; } = "1.0.0"; public bool ForceUpdate { get; set; } public string? ChangelogAr { get; set; } public string File { get; set; } = ""; }
class Owner { public int Id { get; set; } public string Name { get; set; } = ""; public string Email { get; set; } = ""; public string Password { get; set; } = ""; }
class Tenant
{
    public int Id { get; set; }
    public int OwnerId { get; set; }
    public string Name { get; set; } = "";
    public string Status { get; set; } = "trial";
    public DateTime? TrialEndsAt { get; set; }
    public DateTime? SubscriptionEndsAt { get; set; }
    public string ActivationKey { get; set; } = "";
    public Settings Settings { get; set; } = new();
}
class Settings
{
    public string? ShopName { get; set; }
    public string? OwnerName { get; set; }
    public string? CompanyPhone { get; set; }
    public string? CompanyAddress { get; set; }
    public string? BusinessDescription { get; set; }
    public string? PostalCcpAccount { get; set; }
    public string? PostalCcpKey { get; set; }
    public int PostalDebitDay { get; set; } = 1;
}
class User
{
    public int Id { get; set; }
    public int TenantId { get; set; }
    public string Name { get; set; } = "";
    public string Username { get; set; } = "";
    public string? Email { get; set; }
    public string? Phone { get; set; }
    public string Password { get; set; } = "";
    public string Role { get; set; } = "seller";
    public bool IsActive { get; set; } = true;
}
class Customer
{
    public int Id { get; set; }
    public int TenantId { get; set; }
    public string? NameAr { get; set; }
    public string? FirstNameFr { get; set; }
    public string? LastNameFr { get; set; }
    public string? Phone { get; set; }
    [JsonPropertyName("phone_2")] public string? Phone2 { get; set; }
    public string? Address { get; set; }
    public string? NationalId { get; set; }
    public string? IdCardType { get; set; }
    public string? IdCardIssueDate { get; set; }
    public string? IdCardIssuePlace { get; set; }
    public string? Profession { get; set; }
    public string? CcpAccount { get; set; }
    public string? CcpKey { get; set; }
    public string? Notes { get; set; }
    public string? PhotoUrl { get; set; }
    public string? NationalIdPhotoUrl { get; set; }
    public object? Stats { get; set; }
}
class Contract
{
    public int Id { get; set; }
    public int CustomerId { get; set; }
    public string ContractNumber { get; set; } = "";
    public string? ProductName { get; set; }
    public decimal TotalAmount { get; set; }
    public decimal InstallmentAmount { get; set; }
    public int InstallmentsCount { get; set; }
    public string PaymentMethod { get; set; } = "manual";
    public string Status { get; set; } = "active";
    public DateTime? StartDate { get; set; }
    public List<Installment> Installments { get; set; } = [];
    public List<Payment> Payments { get; set; } = [];
    public List<Mandate> Mandates { get; set; } = [];
    public decimal PaidAmount => Payments.Sum(p => p.Amount);
}
class Installment
{
    public int Id { get; set; }
    public int InstallmentNumber { get; set; }
    public DateTime DueDate { get; set; }
    public decimal Amount { get; set; }
    public decimal? PaidAmount { get; set; }
    public DateTime? PaidAt { get; set; }
    public string Status { get; set; } = "pending";
}
class Payment
{
    public int Id { get; set; }
    public int? InstallmentId { get; set; }
    public decimal Amount { get; set; }
    public DateTime PaymentDate { get; set; }
    public string BatchId { get; set; } = "";
    public string PaymentMethod { get; set; } = "cash";
    public string Source { get; set; } = "manual";
}
class Mandate
{
    public int Id { get; set; }
    public string ReferenceCode { get; set; } = "";
    public int SplitIndex { get; set; }
    public decimal MonthlyAmount { get; set; }
    public string Status { get; set; } = "active";
}
record RegisterBody(string? TenantName, string? Name, string? Email, string? Phone, string? Password, string? BusinessDescription,
    string? ShopAddress, string? PostalCcpAccount, string? PostalCcpKey, int? PostalDebitDay);
record LoginBody(string? Email, string? Password, int? TenantId, string? Username);
