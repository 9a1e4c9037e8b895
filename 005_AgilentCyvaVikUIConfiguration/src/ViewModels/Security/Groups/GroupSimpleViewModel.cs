/*
 * Wraps a security Group for display, copying its name, description and Id and keeping the
 * original as Principal. An ExternalGroup also supplies its Domain and is marked External; any
 * other group gets an empty domain and is marked Internal.
 */
using Agilent.CyvaVik.SharedServices.Security;
using System;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Groups
{
    public class GroupSimpleViewModel : BasicSecurityActor
    {
        private GroupTypeEnum _type;

        public override string ObjectType
        {
            get { return SecurityObjectType.Group.ToString(); }
        }

        public override IPrincipal Principal
        {
            get { return OriginalGroup; }
        }

        public Group OriginalGroup { get; set; }

        /// <summary>
        /// Leaves OriginalGroup null and treats the group as internal.
        /// </summary>
        protected GroupSimpleViewModel()
        {
            _type = GroupTypeEnum.Internal;
        }

        public GroupSimpleViewModel(Group group)
        {
            Name = group.Name;
            Description = group.Description;
            Id = group.Id;
            OriginalGroup = group;
            if (group is ExternalGroup)
            {
                var externalGroup = (ExternalGroup) group;
                Domain = externalGroup.Domain;
                _type = GroupTypeEnum.External;
            }
            else
            {
                Domain = String.Empty;
                _type = GroupTypeEnum.Internal;
            }
        }

        public GroupTypeEnum Type
        {
            get { return _type; }
        }
    }
}
