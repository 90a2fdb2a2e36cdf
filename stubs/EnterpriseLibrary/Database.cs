// Stand-in for Enterprise Library's Data Access block, which no registry serves here: the code
// only declares a field of this type (ObjetoNegocioDAO.basededatos) and never uses it.
namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public abstract class Database
    {
    }
}
