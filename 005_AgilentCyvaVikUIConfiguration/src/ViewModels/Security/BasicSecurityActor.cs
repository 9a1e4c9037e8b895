using System.ComponentModel;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security
{
   //Base class for user's or group's view model
   public abstract class BasicSecurityActor : INotifyPropertyChanged
   {
      private readonly NotifyPropertyChangedHelper _propertyChangeHelper = new NotifyPropertyChangedHelper();

      private string _name;
      private string _title;
      private string _description;
      private string _domain;

      protected enum SecurityObjectType
      {
         User,
         Group
      }

      // Deriving class should provide info about actor it represents
      public abstract IPrincipal Principal { get; }
      // Deriving class should provide info about actor type
      public abstract string ObjectType { get; }

      public int Id { get; set; }

      // Users or Group's name without domain part
      public string Name
      {
         get { return _name; }
         set 
         { 
            SetValue(ref _name, value, "Name");
            UpdateTitle();
         }
      }

      // Performs changes on title in case actor (user/group) name or domain was changed
      private void UpdateTitle()
      {
        if (!string.IsNullOrEmpty(_name))
        {
           if (!string.IsNullOrEmpty(_domain))
           {
              Title = _domain + @"\" + _name;
           }
           else
           {
              Title = _name;
           }
        }
      }

      // User or Group name including domain part if such applicable
      public string Title
      {
         get { return _title; }
         private set { SetValue(ref _title, value, "Title"); }
      }

      // Represents description fot user or group
      public string Description
      {
         get { return _description; }
         set { SetValue(ref _description, value, "Description"); }
      }

      // Represents domain - only for users not for groups
      public string Domain
      {
         get { return _domain; }
         set 
         { 
            SetValue(ref _domain, value, "Domain");
            UpdateTitle();
         }
      }

      #region INotifyPropertyChanged implementation

      public event PropertyChangedEventHandler PropertyChanged
      {
         add { _propertyChangeHelper.Add(value); }
         remove { _propertyChangeHelper.Remove(value); }
      }

      protected void SetValue<T>(ref T field, T value, params string[] propertyNames)
      {
         _propertyChangeHelper.SetValue(this, ref field, value, propertyNames);
      }

      protected void OnPropertyChanged(string propertyName)
      {
         _propertyChangeHelper.NotifyPropertyChanged(this, propertyName);
      }
      #endregion

   }
}
