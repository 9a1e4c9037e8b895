/*
 * Gathers the current user's profile, group membership and role assignments for a settings view.
 * Everything is loaded once in the constructor from the pooled connection, and nothing here
 * refreshes it later.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.SharedServices.Administration;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels
{
   public class UserInfoViewModel : RegionViewModel, IHelpContent
   {
      private const int HelpTopicMySettings = 18;
      private string _fullName;
      private string _email;
      private string _contactInformation;
      private Visibility _securityBlockVisibility;

      public UserInfoViewModel()
      {
         Title = UIElements.MySettingsTitle;
         
         GroupsMembership = new ObservableCollection<Group>();
         var roleList = new List<Role>();
         var connection = ConnectionPool.GetConnection();
         // Hide the security fields when no login is required
         SecurityBlockVisibility = connection.Security.IsLoginRequired ? Visibility.Visible : Visibility.Collapsed;
         // The user is looked up by the connection's current user id, and its PrincipalId is then
         // matched against the role assignments.
         var user = connection.Security.GetMappedUserById(connection.CurrentUser.UserId);
         FullName = user.FullName;
         Email = user.Email;
         ContactInformation = user.ContactInformation;
         GroupsMembership.AddRange(user.InternalGroups.ToArray());
         // Roles are read from three roots in turn: the general root, instruments and projects. In
         // each root, only the first assignment whose member has this PrincipalId is used, and a
         // missing assignment adds nothing.
         var assignmentsInRoot = connection.ReadRoot().RoleAssignments.FirstOrDefault(a => a.Member.PrincipalId == user.PrincipalId);
         if (assignmentsInRoot != null)
         {
            roleList.AddRange(assignmentsInRoot.Roles);
         }
         var assignmentsInInstruments = connection.Instruments.ReadRoot().RoleAssignments.FirstOrDefault(a => a.Member.PrincipalId == user.PrincipalId);
         if (assignmentsInInstruments != null)
         {
            roleList.AddRange(assignmentsInInstruments.Roles);
         }
         var assignmentsInProjects = connection.Projects.ReadRoot().RoleAssignments.FirstOrDefault(a => a.Member.PrincipalId == user.PrincipalId);

         if (assignmentsInProjects != null)
         {
            roleList.AddRange(assignmentsInProjects.Roles);
         }
         // Distinct with Role.IdComparer keeps one entry per role id, so a role granted both at
         // the root and for projects appears once.
         RolesAssignments = new ObservableCollection<Role>(roleList.Distinct(Role.IdComparer));
      }

      /// <summary>
      /// Nothing to release, since this view subscribes to no events.
      /// </summary>
      public override void Dispose()
      {
      }

      #region Public interface

      /// <summary>
      /// Filled once from user.InternalGroups. The private setter keeps the same collection for the
      /// object's lifetime.
      /// </summary>
      public ObservableCollection<Group> GroupsMembership
      {
         get;
         private set;
      }

      public ObservableCollection<Role> RolesAssignments
      {
         get;
         private set;
      }

      /// <summary>
      /// These setters raise change notifications, but this class never writes the values back to
      /// the user record.
      /// </summary>
      public string ContactInformation
      {
         get { return _contactInformation; }
         set { SetValue(ref _contactInformation, value, "ContactInformation"); }
      }

      public string Email
      {
         get { return _email; }
         set { SetValue(ref _email, value, "Email"); }
      }

      public string FullName
      {
         get { return _fullName; }
         set { SetValue(ref _fullName, value, "FullName"); }
      }

      public Visibility SecurityBlockVisibility
      {
         get { return _securityBlockVisibility; }
         private set
         {
            _securityBlockVisibility = value;
            OnPropertyChanged("SecurityBlockVisibility");
         }
      }
      #endregion

      #region IHelpContent Members

      public int HelpTopicId
      {
         get { return HelpTopicMySettings; }
      }

      #endregion
   }
}
