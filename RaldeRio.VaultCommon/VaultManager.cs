/*
 * Wraps one Vault connection and serves lookups of the server's definitions: property definitions,
 * categories, custom entity definitions, users, units of measure, revision and lifecycle
 * definitions, item numbering schemes and change-order workflows. Each collection is fetched from
 * the web services on first access and kept in a private field, so later reads come from memory
 * for the life of the instance. The per-entity property and category maps are built by filtering
 * AllPropDefs and AllCategories, and the lookup methods search those same cached collections. A
 * cache that has been filled is never refreshed, so a new VaultManager is needed to see server
 * changes. UniqueFileNamesRequired and the permission and group checks call the server on every
 * use.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Vault = Autodesk.DataManagement.Client.Framework.Vault;
using Autodesk.Connectivity.WebServices;
using VDF = Autodesk.DataManagement.Client.Framework;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;

namespace RaldeRio.VaultCommon
{
    public class VaultManager
    {
        private Connection vltCn;
        /// <summary>
        /// Set only by the constructor; every server call in the class goes through this
        /// connection's WebServiceManager.
        /// </summary>
        public Vault.Currency.Connections.Connection VltCn { get => this.vltCn; private set => this.vltCn = value; }

        /// <summary>
        /// These caches start null and are filled by their properties. Most getters also reload
        /// while the cache is empty, so a server that returns no entries is queried again on each
        /// access.
        /// </summary>
        private List<PropDef> _propDefs = null;
        private List<User> _users = null;

        private List<CustEntDef> _custEntDefs = null;
        private Dictionary<string, PropDef> _propDefsFILE = null;
        private Dictionary<string, PropDef> _propDefsFOLDER = null;
        private Dictionary<string, PropDef> _propDefsITEM = null;

        private Dictionary<string, PropDef> _propDefsECO = null;
        private Dictionary<string, PropDef> _propDefsCUSTENT = null;
        private Dictionary<string, Cat> _categoriesFILE = null;
        private Dictionary<string, Cat> _categoriesITEM = null;

        private List<NumSchm> _numSchmsITEM = null;

        private Dictionary<long, UnitOfMeasure> _uoms = null;
        private Dictionary<string, RevDef> _revisionDefinitions = null;
        private Dictionary<string, LfCycDef> _lifeCycleDefinitions = null;

        private User _currentUser = null;

        private List<Cat> _allCats = null;
        private Dictionary<long, WorkflowInfo> _ecoLcStatesAndActivities = null;

        public VaultManager(Connection vaultConnection)
        {
            // No server call happens here; every collection is loaded lazily on first read.
            VltCn = vaultConnection;
        }


        public bool UniqueFileNamesRequired
        {
            // Not cached: each read calls DocumentService again.
            get { return VltCn.WebServiceManager.DocumentService.GetUniqueFileNameRequired(); }
        }

        [Obsolete("nahradit VltCon.CategoryManager")]
        public List<Cat> AllCategories
        {
            get
            {
                // The list is reloaded while it is empty. The fetched list then replaces this
                // placeholder rather than being appended to it.
                if (_allCats == null) _allCats = new List<Cat>();
                if (_allCats.Count == 0)
                {
                    _allCats = VltCn.WebServiceManager.CategoryService.GetCategoriesByEntityClassId(null, true).ToList();
                }
                return _allCats;
            }
        }


        public List<PropDef> AllPropDefs
        {
            get
            {
                if (_propDefs == null) _propDefs = new List<PropDef>();
                if (_propDefs.Count == 0)
                {
                    // Sorted by display name. The per-entity maps and the name lookups scan this
                    // order, so among definitions sharing a display name the first in sort order
                    // wins. OrderBy is stable, so ties keep the server's order.
                    _propDefs = VltCn.WebServiceManager.PropertyService.GetPropertyDefinitionsByEntityClassId(null).OrderBy(pd => pd.DispName).ToList();
                }
                return _propDefs;
            }
        }


        public List<CustEntDef> AllCustEntDefs
        {
            get
            {
                if (_custEntDefs == null) _custEntDefs = new List<CustEntDef>();
                // Same load-while-empty rule as AllCategories.
                if (_custEntDefs.Count == 0) _custEntDefs = VltCn.WebServiceManager.CustomEntityService.GetAllCustomEntityDefinitions().ToList();
                return _custEntDefs;
            }
        }

        public List<User> AllUsers
        {
            get
            {
                // Reloaded while null or empty.
                if (_users == null || _users.Count == 0) _users = VltCn.WebServiceManager.AdminService.GetAllUsers().ToList();
                return _users;
            }
        }

        [Obsolete("použij PropDefsITEM", true)]
        public Dictionary<string, PropDef> ItemPropDefs
        {
            // Obsolete with error set to true, so any reference fails to compile; the getter only
            // forwards to PropDefsITEM.
            get { return PropDefsITEM; }
        }
        public Dictionary<string, PropDef> PropDefsITEM
        {
            get
            {
                // Unlike the other property maps, this one is built only when null, so an empty
                // result stays cached and is not refetched.
                if (_propDefsITEM == null)
                {
                    _propDefsITEM = new Dictionary<string, PropDef>();
                    foreach (PropDef pd in AllPropDefs)
                    {
                        if (pd.EntClassAssocArray == null) continue;
                        // A definition qualifies when any of its entity class associations has an
                        // id equal to the enum's name, here "ITEM". Equals is case-sensitive.
                        if (pd.EntClassAssocArray.Count(eca => eca.EntClassId.Equals(Entity.ClassIds.ITEM.ToString())) == 0) continue;
                        string name = pd.DispName;
                        // Keys are display names; when two item definitions share one, the first
                        // in AllPropDefs order is kept and later ones are skipped.
                        if (_propDefsITEM.ContainsKey(name)) continue;
                        _propDefsITEM.Add(name, pd);
                    }
                }
                return _propDefsITEM;
            }
        }
        public Dictionary<string, PropDef> PropDefsECO
        {
            get
            {
                if (_propDefsECO == null) _propDefsECO = new Dictionary<string, PropDef>();
                if (_propDefsECO.Count == 0)
                {
                    foreach (PropDef pd in AllPropDefs)
                    {
                        if (pd.EntClassAssocArray == null) continue;
                        // Change orders are matched on the class id "CO", the name of
                        // Entity.ClassIds.CO.
                        if (pd.EntClassAssocArray.Count(eca => eca.EntClassId.Equals(Entity.ClassIds.CO.ToString())) == 0) continue;
                        string name = pd.DispName;
                        if (_propDefsECO.ContainsKey(name)) continue;
                        _propDefsECO.Add(name, pd);
                    }
                }
                return _propDefsECO;
            }
        }
        public Dictionary<string, PropDef> PropDefsCUSTENT
        {
            get
            {
                if (_propDefsCUSTENT == null) _propDefsCUSTENT = new Dictionary<string, PropDef>();
                if (_propDefsCUSTENT.Count == 0)
                {
                    foreach (PropDef pd in AllPropDefs)
                    {
                        if (pd.EntClassAssocArray == null) continue;
                        // Custom entities are matched on "CUSTENT"; duplicates by display name are
                        // skipped as in the other maps.
                        if (pd.EntClassAssocArray.Count(eca => eca.EntClassId.Equals(Entity.ClassIds.CUSTENT.ToString())) == 0) continue;
                        string name = pd.DispName;
                        if (_propDefsCUSTENT.ContainsKey(name)) continue;
                        _propDefsCUSTENT.Add(name, pd);
                    }
                }
                return _propDefsCUSTENT;
            }
        }

        [Obsolete("použij PropDefsFILE", true)]
        public Dictionary<string, PropDef> FilePropDefs
        {
            // Compile-time error on use; forwards to PropDefsFILE.
            get { return PropDefsFILE; }
        }
        public Dictionary<string, PropDef> PropDefsFILE
        {
            get
            {
                if (_propDefsFILE == null) _propDefsFILE = new Dictionary<string, PropDef>();
                if (_propDefsFILE.Count == 0)
                {
                    foreach (PropDef pd in AllPropDefs)
                    {
                        if (pd.EntClassAssocArray == null) continue;
                        // File definitions are matched on "FILE".
                        if (pd.EntClassAssocArray.Count(eca => eca.EntClassId.Equals(Entity.ClassIds.FILE.ToString())) == 0) continue;
                        string name = pd.DispName;
                        if (_propDefsFILE.ContainsKey(name)) continue;
                        _propDefsFILE.Add(name, pd);
                    }
                }
                return _propDefsFILE;
            }
        }
        public Dictionary<string, PropDef> PropDefsFOLDER
        {
            get
            {
                if (_propDefsFOLDER == null) _propDefsFOLDER = new Dictionary<string, PropDef>();
                if (_propDefsFOLDER.Count == 0)
                {
                    foreach (PropDef pd in AllPropDefs)
                    {
                        if (pd.EntClassAssocArray == null) continue;
                        // Folder definitions are matched on "FLDR".
                        if (pd.EntClassAssocArray.Count(eca => eca.EntClassId.Equals(Entity.ClassIds.FLDR.ToString())) == 0) continue;
                        string dispName = pd.DispName;
                        // Folder display names are keyed without their trailing " (...)" suffix,
                        // so "Title (Folder)" is stored under "Title". As in the other property
                        // maps, a later definition that trims to the same key is skipped.
                        if (dispName.Contains(" (")) dispName = dispName.Remove(dispName.IndexOf(" ("));
                        if (_propDefsFOLDER.ContainsKey(dispName)) continue;
                        _propDefsFOLDER.Add(dispName, pd);
                    }
                }
                return _propDefsFOLDER;
            }
        }

        [Obsolete("použij CategoriesFILE", true)]
        public Dictionary<string, Cat> FileCategories
        {
            // Compile-time error on use; forwards to CategoriesFILE.
            get { return CategoriesFILE; }
        }
        public Dictionary<string, Cat> CategoriesFILE
        {
            get
            {
                if (_categoriesFILE == null) _categoriesFILE = new Dictionary<string, Cat>();
                if (_categoriesFILE.Count == 0)
                {
                    // Keeps categories whose EntClassIdArray contains "FILE", keyed by category
                    // name. Dictionary.Add throws ArgumentException if two such categories share a
                    // name, unlike the property maps, which skip duplicates.
                    foreach (Cat c in AllCategories.Where(c => c.EntClassIdArray.Contains(Entity.ClassIds.FILE.ToString())))
                    {
                        _categoriesFILE.Add(c.Name, c);
                    }
                }
                return _categoriesFILE;
            }
        }

        [Obsolete("použij CategoriesITEM", true)]
        public Dictionary<string, Cat> ItemCategories
        {
            // Compile-time error on use; forwards to CategoriesITEM.
            get { return CategoriesITEM; }
        }
        public Dictionary<string, Cat> CategoriesITEM
        {
            get
            {
                if (_categoriesITEM == null) _categoriesITEM = new Dictionary<string, Cat>();
                if (_categoriesITEM.Count == 0)
                {
                    // Same as CategoriesFILE, filtered on "ITEM".
                    foreach (Cat c in AllCategories.Where(c => c.EntClassIdArray.Contains(Entity.ClassIds.ITEM.ToString())))
                    {
                        _categoriesITEM.Add(c.Name, c);
                    }
                }
                return _categoriesITEM;
            }
        }
        public string GetCatName(Item item)
        {
            // Matches the item's ItemTypId against the Id of each item category and returns that
            // category's name.
            return CategoriesITEM.Values.FirstOrDefault(c => c.Id == item.ItemTypId).Name;
        }

        #region NEW methods / GET
        public Dictionary<string, RevDef> RevisionDefinitions
        {
            get
            {
                if (_revisionDefinitions == null) _revisionDefinitions = new Dictionary<string, RevDef>();
                if (_revisionDefinitions.Count == 0)
                {
                    // Keyed by display name; Add throws if two revision definitions share one.
                    foreach (RevDef rev in VltCn.WebServiceManager.RevisionService.GetAllRevisionDefinitionInfo().RevDefArray)
                    {
                        _revisionDefinitions.Add(rev.DispName, rev);
                    }
                }
                return _revisionDefinitions;
            }
        }

        public Dictionary<string, LfCycDef> LifeCycleDefinitions
        {
            get
            {
                if (_lifeCycleDefinitions == null) _lifeCycleDefinitions = new Dictionary<string, LfCycDef>();
                if (_lifeCycleDefinitions.Count == 0)
                {
                    // Lifecycle definitions are keyed by display name in the same way.
                    foreach (LfCycDef rev in VltCn.WebServiceManager.DocumentServiceExtensions.GetAllLifeCycleDefinitions())
                    {
                        _lifeCycleDefinitions.Add(rev.DispName, rev);
                    }
                }
                return _lifeCycleDefinitions;
            }
        }
        #endregion

        public Dictionary<long, UnitOfMeasure> UOMs
        {
            get
            {
                if (_uoms == null) _uoms = new Dictionary<long, UnitOfMeasure>();
                if (_uoms.Count == 0)
                {
                    // Keyed by unit Id.
                    foreach (UnitOfMeasure uom in VltCn.WebServiceManager.ItemService.GetAllUnitsOfMeasure()) _uoms.Add(uom.Id, uom);
                }
                return _uoms;
            }
        }
        public bool UomByUnitAbbreviationAvailable(string uomAbbreviation, out UnitOfMeasure uom)
        {
            // Case-insensitive, so "KG" finds a unit whose Abbr is "kg". On a match, uom is set
            // and true is returned; otherwise uom is null and the result is false.
            uom = UOMs.Values.FirstOrDefault(mj => mj.Abbr.Equals(uomAbbreviation, StringComparison.InvariantCultureIgnoreCase));
            return !(uom == null);
        }
        public UnitOfMeasure UomById(long uomId)
        {
            // Returns null when no loaded unit has that Id.
            return UOMs.Values.FirstOrDefault(mj => mj.Id == uomId);
        }
        public bool UomByUnitNameAvailable(string uomName, out UnitOfMeasure uom)
        {
            // Same as the abbreviation lookup, but compares the full UnitName.
            uom = UOMs.Values.FirstOrDefault(mj => mj.UnitName.Equals(uomName, StringComparison.InvariantCultureIgnoreCase));
            return !(uom == null);
        }



        /// <summary>
        /// načte požadovanou kategorii entit z Vaultu
        /// </summary>
        /// <param name="categoryName">název požadované kategorie entity</param>
        /// <param name="VaultEntityType">o jaký typ entity se jedná</param>
        /// <returns></returns>
        public Cat GetCategoryByNameAndEntity(string categoryName, Entity.ClassIds VaultEntityType)
        {
            // The first pass only checks that a match exists and throws with the category and
            // entity type in the message. The second pass returns the first match. The entity type
            // is compared by enum name, so ClassIds.ITEM becomes "ITEM".
            if (AllCategories.Count(c => c.EntClassIdArray.Contains(VaultEntityType.ToString()) && c.Name.Equals(categoryName, StringComparison.OrdinalIgnoreCase)) == 0) throw new Exception(string.Format("kategorie [{0}] není definována pro entitu [{1}]", categoryName, VaultEntityType));
            return AllCategories.First(c => c.EntClassIdArray.Contains(VaultEntityType.ToString()) && c.Name.Equals(categoryName, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// načte požadovanou vlastnost z Vaultu a provede kontrolu jejího přiřazení k požadované entitě
        /// </summary>
        /// <param name="propDispName">název vlastnosti</param>
        /// <param name="entityType">o jaký typ entit se jedná</param>
        /// <returns></returns>
        public PropDef GetPropDefByDispNameAndEntityType(string propDispName, Entity.ClassIds entityType)
        {
            // The name match ignores case, and only the first match in AllPropDefs order is
            // checked. The method throws if that definition is missing, has no associations, or
            // none equals the entity name ignoring case.
            PropDef propDef = AllPropDefs.FirstOrDefault(d => d.DispName.Equals(propDispName, StringComparison.InvariantCultureIgnoreCase));
            if (propDef == null || propDef.EntClassAssocArray == null || null == propDef.EntClassAssocArray.FirstOrDefault(a =>
                                                                                       a.EntClassId.Equals(entityType.ToString(), StringComparison.OrdinalIgnoreCase)))
            {
                throw new Exception(string.Format("vlastnost [{0}] neexistuje pro entitu [{1}]", propDispName, entityType));
            }
            return propDef;
        }

        public PropDef[] GetPropDefsByDisplayNamesAndEntity(string[] propDisplayNames, Entity.ClassIds vaultEntityType)
        {
            // A null or empty name list throws before any lookup.
            if (propDisplayNames == null || propDisplayNames.Length == 0)
            {
                throw new Exception("seznam názvů vlastností je prázdný");
            }
            // The result runs parallel to the input: index i holds the definition for
            // propDisplayNames[i].
            PropDef[] propDefs = new PropDef[propDisplayNames.Length];
            string missingPropDispNames = "";
            // Names are matched case-sensitively. Misses are gathered rather than thrown at once,
            // so for names {"Title","Foo","Bar"} with Foo and Bar missing, the message ends with
            // "[Foo]; [Bar]; ".
            for (int i = 0; i < propDisplayNames.Length; i++)
            {
                //načtu pro zadanou primární entitu požadovanou vlastnost (projdu celý seznam vlastností)
                propDefs[i] = AllPropDefs.FirstOrDefault(pd => pd.DispName.Equals(propDisplayNames[i]));
                //pokud nebylo nic nalezeno nebo vlastnost není přiřazena k entitě příslušného typu, hlásím chybu
                if (propDefs[i] == null || propDefs[i].EntClassAssocArray == null || propDefs[i].EntClassAssocArray.Count(eca => eca.EntClassId.Equals(vaultEntityType.ToString(), StringComparison.InvariantCultureIgnoreCase)) == 0)
                {
                    missingPropDispNames += string.Format("[{0}]; ", propDisplayNames[i]);
                }
            }
            // Throws only after every name has been checked; otherwise every slot holds a
            // definition tied to the entity type.
            if (missingPropDispNames.Length > 0) throw new Exception(string.Format("entita [{0}] nemá definované vlastnosti: {1}", vaultEntityType, missingPropDispNames));
            return propDefs;
        }

        /// <summary>
        /// vrací aktivní číslovací schémata položek
        /// </summary>
        public List<NumSchm> AllItemNumSchms
        {
            get
            {
                // Loaded only when null, so an empty result stays cached. Only schemes of type
                // Activated are requested.
                if (_numSchmsITEM == null)
                {
                    _numSchmsITEM = VltCn.WebServiceManager.ItemService.GetNumberingSchemesByType(NumSchmType.Activated).ToList();
                }
                return _numSchmsITEM;
            }
        }


        /// <summary>
        /// Vrací true, pokud má daný uživatel oprávnění s Id 111
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public bool UserIsAdmin(long userId)
        {
            bool isAdmin = false;
            Permis[] permissions;
            try
            {
                permissions = VltCn.WebServiceManager.AdminService.GetPermissionsByUserId(userId);
                // Any permission with Id 111 makes the result true.
                isAdmin = permissions.Any(n => n.Id == 111);
            }
            catch (Exception e)
            {
                // The failure is rethrown as a new Exception whose message is the original one
                // prefixed with the method label.
                throw new Exception("UserIsAdministrator(): " + e.Message);
            }
            return isAdmin;
        }

        public bool UserIsMemberOfGroup(string groupName)
        {
            bool isMember = false;
            try
            {
                // Any exception from the lookup is swallowed, so an unknown group gives false.
                var group = VltCn.WebServiceManager.AdminService.GetGroupByName(groupName);
                // The user tested is the connection's UserID, not a caller-supplied id.
                isMember = VltCn.WebServiceManager.AdminService.GetMemberUsersByGroupId(group.Id).Any(u => u.Id == VltCn.UserID);
            }
            catch { }
            return isMember;
        }

        /// <summary>
        /// Vrací true, pokud má právě přihlášený uživatel oprávnění s Id 111
        /// </summary>
        /// <returns></returns>
        public bool UserIsAdmin()
        {
            // Takes the signed-in user's id from the AdminService security header.
            return UserIsAdmin(VltCn.WebServiceManager.AdminService.SecurityHeader.UserId);
        }
        public User CurrentUser
        {
            get
            {
                if (_currentUser == null)
                    _currentUser = VltCn.WebServiceManager.AdminService.GetUserByUserId(VltCn.WebServiceManager.AdminService.SecurityHeader.UserId);
                return _currentUser;
            }
        }

        [Obsolete("přesunuto do třídy Jobber", true)]
        public bool JobCreated(string jobType, JobParam[] jobParams, int priority, string jobDescr, out bool alreadyExisted, out string msg)
        {
            // Always throws; the Obsolete error flag already stops callers from compiling against
            // it.
            throw new Exception("přesunuto do třídy Jobber");
        }

        public Dictionary<long, WorkflowInfo> EcoLcStatesAndActivities
        {
            get
            {
                if (_ecoLcStatesAndActivities == null)
                {
                    // Built only when null: GetWorkflowInfo is called once for each active
                    // workflow, and its result is stored under that workflow's Id.
                    _ecoLcStatesAndActivities = new Dictionary<long, WorkflowInfo>();
                    foreach (Workflow wf in VltCn.WebServiceManager.ChangeOrderService.GetAllActiveWorkflows())
                        _ecoLcStatesAndActivities.Add(wf.Id, VltCn.WebServiceManager.ChangeOrderService.GetWorkflowInfo(wf.Id));
                }
                return _ecoLcStatesAndActivities;
            }
        }


    }
}
