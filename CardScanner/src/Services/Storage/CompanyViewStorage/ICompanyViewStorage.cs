/*
 * Company storage over IDBStore that reads one CompanyView and saves a company.
 */
using CardScanner.Models.LocalStorage;
using CardScanner.Services.Storage;
using System.Threading.Tasks;

namespace CardScanner.Services.Storage.CompanyViewStorage
{
    public interface ICompanyViewStorage<T> : IDBStore<T>
    {
        Task<CompanyView> GetUniqueCompany();
        Task SaveCompany(CompanyView company);
    }
}
