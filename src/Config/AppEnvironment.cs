namespace AqsatPlus.Desktop.Config;

public enum AppEnvironment
{
    Dev,
    Prod
}
