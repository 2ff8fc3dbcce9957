/*
 * Collection of shop articles mapped to tblShopArticle, with two static loaders. One finds an
 * article by its own id; the other finds it by a shop id within a project and module. Each returns
 * the first matching row, throws when the id is not a whole number or the read fails, and returns
 * null when nothing matches.
 */
using System;
using DraleLia;
using PelteLin.NET;

namespace MelriRa {
    /// <summary>
    /// Summary for the collection of objects for class name 'ShopArticle'.
    /// </summary>
    public class ShopArticles : PelteLin.NET.PelteLinObjects {
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Defines the tblShopArticle columns; the element type comes from a throwaway ShopArticle
        /// instance.
        /// </summary>
        public ShopArticles() : base(new ShopArticle().GetType()) {
            FieldDefs.Tablename = "tblShopArticle";
            FieldDefs.add("idShopArticle", PelteLinField.FieldType.typeDatenbankid, 4, false);

            FieldDefs.add("idxShop", PelteLinField.FieldType.typeInteger, 2, false);
            FieldDefs.add("idxProject", PelteLinField.FieldType.typeInteger, 2, false);
            FieldDefs.add("ModuleId", PelteLinField.FieldType.typeString, 1, false, 255);
            FieldDefs.add("ShopId", PelteLinField.FieldType.typeString, 1, false, 255);
            FieldDefs.add("Days", PelteLinField.FieldType.typeInteger, 1, true);
            FieldDefs.add("ExpiryDate", PelteLinField.FieldType.typeString, 1, true, 255);
            FieldDefs.add("NetworkLicense", PelteLinField.FieldType.typeBoolean, 1, true);
            FieldDefs.add("SingleUserLicense", PelteLinField.FieldType.typeInteger, 1, true);
        }
        /// <summary>
        /// Loads a shop article from the database.
        /// </summary>
        /// <param name="id">The ID of the shop article</param>
        /// <param name="dbp">Database connection</param>
        /// <returns>The loaded shop article.</returns>
        public static ShopArticle LoadShopArticle(string id, SJDBProperty dbp) {

            log.Debug("Load ShopArticle for id " + id);

            long articleId;
            // Parsing to long rejects any id that is not a whole number before it is placed into
            // the SQL text.
            if (!long.TryParse(id, out articleId)) {
                throw new Exception("Unable to load shopm article!");
            }

            string query = "select * from tblShopArticle " +
                " where idShopArticle = " + articleId;

            ShopArticles lShopArticles = new ShopArticles();
            // A failed read throws, while a successful read with no rows returns null, so callers
            // must handle both outcomes.
            if (lShopArticles.readCollFromDB(dbp, query)) {
                if (lShopArticles.Count > 0) {
                    return lShopArticles[0] as ShopArticle;
                } else {
                    log.Debug("No shop article found!");
                }
            } else {
                throw new Exception("Unable to load shopm article!");
            }

            return null;
        }

        /// <summary>
        /// Loads a shop article from the database.
        /// </summary>
        /// <param name="shopId">The shop id (not the artilce id)</param>
        /// <param name="project">The project name</param>
        /// <param name="module">The module name</param>
        /// <param name="dbp">Database connection</param>
        /// <returns>The loaded shop article.</returns>
        public static ShopArticle LoadShopArticle(string shopId, string project, string module, SJDBProperty dbp) {

            log.Debug("Load ShopArticle for shopId " + shopId +", project " + project + " and module " + module);

            // Project and module may each be given by id or by name and are resolved to their
            // configured entries; a miss on either throws before any query runs.
            WebProject prj = ASConfiguration.Projects.getProjectByIdOrDesc(project);
            if (prj == null) {
                throw new Exception("Unable to determine project information!");
            }
            LPModule mod = prj.getModuleByIdOrName(module);
            if (mod == null) {
                throw new Exception("Unable to determine module information!");
            }

            long shopIdValue;
            if (!long.TryParse(shopId, out shopIdValue)) {
                throw new Exception("Unable to load shopm article!");
            }

            // Matches on the resolved ProjectID and ModuleID rather than on the raw arguments,
            // joining tblProject to compare ProjectId and restricting idxShop to the parsed shop
            // id.
            string query = "select SA.* from tblShopArticle SA" + 
                " inner join tblProject P on P.idProject = SA.idxProject" +
                " where P.ProjectId = '" + prj.ProjectID + "' and SA.ModuleId = '" + mod.ModuleID + "' and SA.idxShop = " + shopIdValue;

            ShopArticles lShopArticles = new ShopArticles();
            if (lShopArticles.readCollFromDB(dbp, query)) {
                if (lShopArticles.Count > 0) {
                    // If several articles match, the first row read is returned.
                    return lShopArticles[0] as ShopArticle;
                } else {
                    log.Debug("No shop article found!");
                }
            } else {
                throw new Exception("Unable to load shopm article!");
            }

            return null;
        }
    }
}
