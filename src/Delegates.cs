/*
 * Refresh delegate types; the property one carries an int id, such as EditViewModel's _cid.
 */
namespace PropertyCardV2
{
    public delegate void CfgRefreshEventHandler();

    public delegate void MainRefreshEventHandler();

    public delegate void PropRefreshEventHandler(int cid);
}
