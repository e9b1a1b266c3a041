/*
 * Background worker that also carries an error message from its work.
 */
namespace DialerSupport;

using System.ComponentModel;

internal class DialWorker : BackgroundWorker
{
    internal string ErrorMessage = null;
}
