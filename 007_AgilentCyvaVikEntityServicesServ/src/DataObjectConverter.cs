using System;
using Agilent.CyvaVik.DataObjects.Data;

namespace Agilent.CyvaVik.EntityServices.Service
{
    public class DataObjectConverter
    {
        private readonly EntityTypesLookup _typeLookup;

        public DataObjectConverter(EntityTypesLookup typeLookup)
        {
            _typeLookup = typeLookup;
        }

        public EntityTypesLookup TypeLookup
        {
            get { return _typeLookup; }
        }

        public void AssertDOType<T>(DataObjectInfo dataObj) where T : BaseObject, new()
        {
            var expectedType = _typeLookup.GetDOType<T>();

            if (!dataObj.TypeRef.Equals(expectedType.Reference))
            {
                throw new WrongDataObjectTypeException(string.Format("Expected type is {0}, but was: {1}",
                    expectedType.AlternateId, dataObj.TypeAlternateId));
            }
        }

        public void AssertDOType<T1, T2>(DataObjectInfo dataObj)
            where T1 : BaseObject, new()
            where T2 : BaseObject, new()
        {
            var expectedType1 = _typeLookup.GetDOType<T1>();
            var expectedType2 = _typeLookup.GetDOType<T2>();

            if (!dataObj.TypeRef.Equals(expectedType1.Reference) &&
                !dataObj.TypeRef.Equals(expectedType2.Reference))
            {
                throw new WrongDataObjectTypeException(string.Format(
                    "Expected types are either {0} or {1}, but was: {2}",
                    expectedType1.Name, expectedType2.Name, dataObj.TypeAlternateId));
            }
        }

        public static T ConvertToEntityInfo<T>(DataObjectInfo objInfo)
            where T : EntityInfo, new()
        {
            var result = new T
            {
                Reference = objInfo.Reference,
                Acl = objInfo.Acl,
                Name = objInfo.Name,
                Description = objInfo.Description,
                ParentRef = objInfo.ParentRef,
                CreatedBy = objInfo.CreatedBy,
                CreatedDate = objInfo.CreatedTime,
                LastModifiedBy = objInfo.LastModifiedBy,
                ModifiedDate = objInfo.LastModifiedTime
            };

            return result;
        }
    }
}
