/*
 * Keeps the list of security groups shown in a region and rebuilds it from the pooled connection:
 * internal groups first, then mapped groups. The constructor sets the title, fills the list and
 * then subscribes to the five group events. Every one of those events triggers a full reload.
 * Dispose removes the same handler from the same five events. The selected group is held apart
 * from the list and is not reset when the list is rebuilt.
 */
namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Groups
{
  using System.Collections.ObjectModel;

  using Agilent.CyvaVik.UI.Configuration.Events;
  using Agilent.CyvaVik.UI.Infrastructure;
  using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

  using Microsoft.Practices.Composite.Events;

  using SharedServices = Agilent.CyvaVik.SharedServices;

  public class GroupManagementViewModel : RegionViewModel, IHelpContent
  {
    /// <summary>
    /// Fixed help topic identifier, returned by HelpTopicId.
    /// </summary>
    private const int HelpTopicManageGroups = 21;

    /// <summary>
    /// The collection instance never changes; it is cleared and refilled, so bindings to Groups
    /// keep working across reloads.
    /// </summary>
    private readonly ObservableCollection<GroupViewModel> _groups = new ObservableCollection<GroupViewModel>();

    private GroupViewModel _selectedGroup;

    public GroupManagementViewModel()
    {
      this.InitializeRegionData();
      this.UpdateGroupsList();
      this.SubscribeEvents();
    }

    public ObservableCollection<GroupViewModel> Groups
    {
      get
      {
        return this._groups;
      }
    }

    public GroupViewModel SelectedGroup
    {
      get
      {
        return this._selectedGroup;
      }

      set
      {
        // Goes through the base SetValue with the property name, so the string must match the
        // property name exactly.
        this.SetValue(ref this._selectedGroup, value, "SelectedGroup");
      }
    }

    private void InitializeRegionData()
    {
      this.Title = UIElements.TitleGroups;
    }

    private void SubscribeEvents()
    {
      IEventAggregator eventAggregator = ServiceFactory.Events;
      // All five events share one handler, which ignores the group it is given and reloads the
      // whole list.
      eventAggregator.GetEvent<GroupCreatedEvent>().Subscribe(this.OnActionGroup);
      eventAggregator.GetEvent<GroupDeletedEvent>().Subscribe(this.OnActionGroup);
      eventAggregator.GetEvent<GroupMappedEvent>().Subscribe(this.OnActionGroup);
      eventAggregator.GetEvent<GroupUnmappedEvent>().Subscribe(this.OnActionGroup);
      eventAggregator.GetEvent<GroupUpdatedEvent>().Subscribe(this.OnActionGroup);
    }

    private void OnActionGroup(SharedServices.Security.Group group)
    {
      this.UpdateGroupsList();
    }

    private void UpdateGroupsList()
    {
      // No merging or de-duplication takes place. With two internal groups and one mapped group,
      // the list ends as those three in that order.
      this.Groups.Clear();

      var connection = ConnectionPool.GetConnection();

      foreach (var group in connection.Security.GetAllInternalGroups())
      {
        this.Groups.Add(new GroupViewModel(group));
      }

      foreach (var group in connection.Security.GetAllMappedGroups())
      {
        this.Groups.Add(new GroupViewModel(group));
      }
    }

    public override void Dispose()
    {
      IEventAggregator eventAggregator = ServiceFactory.Events;
      // Each Unsubscribe must name the same event and method group as its Subscribe call, or the
      // handler stays registered.
      eventAggregator.GetEvent<GroupCreatedEvent>().Unsubscribe(this.OnActionGroup);
      eventAggregator.GetEvent<GroupDeletedEvent>().Unsubscribe(this.OnActionGroup);
      eventAggregator.GetEvent<GroupMappedEvent>().Unsubscribe(this.OnActionGroup);
      eventAggregator.GetEvent<GroupUnmappedEvent>().Unsubscribe(this.OnActionGroup);
      eventAggregator.GetEvent<GroupUpdatedEvent>().Unsubscribe(this.OnActionGroup);
    }

    #region Implementation of IHelpContent

    /// <summary>
    ///   Gets a help content identifier.
    /// </summary>
    public int HelpTopicId
    {
      get
      {
        return HelpTopicManageGroups;
      }
    }

    #endregion
  }
}
