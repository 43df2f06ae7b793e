/*
 * Enumerates mail client kinds and Exchange server versions.
 */
namespace ZENMETRA.Common.Types.Mail
{
    internal enum MailClientType
    {
        Exchange
    }

    internal enum ExchangeServerVersion
    {
    }
}
