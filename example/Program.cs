using System;
using Carbon.Localization.Core;

// The host's part: an editor inserts a text into the CSV folder, then a game looks it up.
if (args.Length < 2) {
    Console.WriteLine("usage: dotnet run --project example -- <folder> <text>");
    return 1;
}

SingleLanguageCacheLocalizationDatabase database = new SingleLanguageCacheLocalizationDatabase(args[0]);
database.HistoryLogged += Console.WriteLine;
database.Initialize();
ulong id = database.InsertEntry(args[1]);
database.Shutdown();

LocalizationService service = new LocalizationService(args[0]);
Console.WriteLine("ID: " + id);
Console.WriteLine("Localize: " + service.Localize(id.ToString()));
Console.WriteLine("Active language: " + service.GetActiveLanguage());
Console.WriteLine("Supported languages: " + string.Join(", ", service.GetSupportedLanguages()));
service.Dispose();
return 0;
