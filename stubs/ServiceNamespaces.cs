// Stand-in for the vault SDK client's per-service namespaces that AdmsGadgets imports (AdminSvc, ChangeOrderSvc,
// DocumentSvc, ItemSvc), holding the types only that file names; the services work on the stand-in server.
using System;
using System.Linq;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices.AdminSvc
{
    public class Group { public long Id { get; set; } public string Name { get; set; } }

    public class AdminService : ServiceBase
    {
        public AdminService(WebServiceManager manager) : base(manager) { }

        public SecurityHeader SecurityHeader => new SecurityHeader { UserId = Manager.UserId };
        public User[] GetAllUsers() => State.Users.ToArray();
        public User GetUserByUserId(long userId) => State.Users.First(u => u.Id == userId);
        public Permis[] GetPermissionsByUserId(long userId) => State.UserPermisIds[userId].Select(id => new Permis { Id = id }).ToArray();
        public Group GetGroupByName(string name) =>
            State.Groups.FirstOrDefault(g => g.Name.Equals(name, StringComparison.OrdinalIgnoreCase)) ?? throw new Exception("group not found: " + name);
        public User[] GetMemberUsersByGroupId(long groupId) => State.GroupMemberIds[groupId].Select(GetUserByUserId).ToArray();
    }
}

namespace Autodesk.Connectivity.WebServices.ChangeOrderSvc
{
    public class ChangeOrderService : ServiceBase
    {
        public ChangeOrderService(WebServiceManager manager) : base(manager) { }

        public Workflow GetDefaultWorkflow() => State.Workflows.First(w => w.IsDflt);
        public Workflow[] GetAllActiveWorkflows() => State.Workflows.Where(w => w.IsAct).ToArray();
        public WorkflowInfo GetWorkflowInfo(long workflowId) => State.WorkflowInfos[workflowId];
        public Routing[] GetRoutingsByWorkflowId(long workflowId) => State.Routings.Where(r => r.WorkflowId == workflowId).ToArray();

        public ChangeOrder GetChangeOrderByNumber(string number) =>
            State.ChangeOrders.FirstOrDefault(c => c.Num == number) ?? throw new Exception("change order not found: " + number);
        public ChangeOrder[] GetChangeOrdersByIds(long[] ids) => ids.Select(id => State.ChangeOrders.First(c => c.Id == id)).ToArray();

        /// <summary>Creates a change order on an existing routing; the number must be new.</summary>
        public ChangeOrder AddChangeOrder(long routingId, string number, string title, string description, DateTime approveDeadline, params object[] unused)
        {
            State.Routings.First(r => r.Id == routingId);
            if (State.ChangeOrders.Any(c => c.Num == number)) throw new Exception("change order number already used: " + number);
            // Only the id and the number are kept, so the title, description, deadline and
            // trailing arguments are dropped in this stub, whereas a change order added on the
            // vault server carries its title and description.
            var co = new ChangeOrder { Id = State.NewId(), Num = number };
            State.ChangeOrders.Add(co);
            return co;
        }

        /// <summary>
        /// This stub changes nothing: it only finds the change order and fails when it is locked,
        /// whereas the SDK call writes the edited values.
        /// </summary>
        public ChangeOrder EditChangeOrder(long id)
        {
            ChangeOrder co = State.ChangeOrders.First(c => c.Id == id);
            if (co.Locked) throw new Exception("change order locked: " + co.Num);
            return co;
        }
    }
}

namespace Autodesk.Connectivity.WebServices.DocumentSvc
{
    public enum FileAssociationTypeEnum { None, All }
    public class FileAssoc { public File CldFile { get; set; } }
    public class FileAssocArray { public FileAssoc[] FileAssocs { get; set; } }
}

namespace Autodesk.Connectivity.WebServices.ItemSvc
{
    public class FixedLfCycDef { public long Id { get; set; } public string DispName { get; set; } }
    public enum ProductRestricCode { SECURITY0_FILE25, SECURITY0_FILE35 }
    public class ProductRestric { public ProductRestricCode Code { get; set; } public string[] ParamArray { get; set; } }

    public class ItemService : ServiceBase
    {
        public ItemService(WebServiceManager manager) : base(manager) { }

        public FixedLfCycDef[] GetAllLifeCycleDefinitions() => State.ItemLifeCycleDefs.ToArray();
        public Item[] GetItemsByIds(long[] ids) => ids.Select(id => State.Items.First(i => i.Id == id)).ToArray();
        public UnitOfMeasure[] GetAllUnitsOfMeasure() => State.UnitsOfMeasure.ToArray();
        public NumSchm[] GetNumberingSchemesByType(NumSchmType type) => SchemesByType(State.ItemNumSchms, type);
    }
}
