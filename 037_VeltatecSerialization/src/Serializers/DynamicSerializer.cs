/*
 * Projects entities into ExpandoObject trees that hold only the properties reached by chosen
 * access paths. Each public entry point turns its input, either lambda expressions or path
 * strings, into a dictionary of ColumnAccessPath keyed by the full path. The dictionary overload
 * then walks each path one step at a time through ManagedEntityUtils. It nests an expando for each
 * entity-typed step and stores the first non-entity value as a leaf. EntitySerializeList builds
 * that dictionary once and reuses it for every entity.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;

namespace Veltatec.Serialization.Serializers
{
   public static class DynamicSerializer
   {
      public static IEnumerable<dynamic> EntitySerializeList(
         IEnumerable<IEntity> entityList,
         IEnumerable<Expression<Func<object>>> expressions)
      {
         List<dynamic> objList = new List<dynamic>();

         // The key is the full access path, so Dictionary.Add throws ArgumentException if two
         // expressions resolve to the same path.
         Dictionary<string, ColumnAccessPath> columnDictionary = new Dictionary<string, ColumnAccessPath>();

         foreach (Expression<Func<object>> expression in expressions)
         {
            string ap = ExpressionProcessor.GetFullQualifiedAccessPath(expression);
            List<string> sequential = ManagedEntityUtils.ParseAccessPathIncremental(ap);
            ColumnAccessPath cap = new ColumnAccessPath { AccessPath = ap, AccessPathSequential = sequential };

            columnDictionary.Add(ap, cap);
         }

         foreach (IEntity entity in entityList)
         {
            dynamic obj = EntitySerialize(entity, columnDictionary);

            objList.Add(obj);
         }

         return objList;
      }

      public static dynamic EntitySerialize(
         IEntity entity,
         IEnumerable<Expression<Func<object>>> expressions)
      {
         Dictionary<string, ColumnAccessPath> columnDictionary = new Dictionary<string, ColumnAccessPath>();

         foreach (Expression<Func<object>> expression in expressions)
         {
            string ap = ExpressionProcessor.GetFullQualifiedAccessPath(expression);
            List<string> sequential = ManagedEntityUtils.ParseAccessPathIncremental(ap);
            ColumnAccessPath cap = new ColumnAccessPath { AccessPath = ap, AccessPathSequential = sequential };

            columnDictionary.Add(ap, cap);
         }

         return EntitySerialize(entity, columnDictionary);
      }

      public static dynamic EntitySerialize(
         IEntity entity,
         Dictionary<string, ColumnAccessPath> columnDictionary)
      {
         // A null entity yields null instead of an empty expando, so entries in a serialized list
         // can be null.
         if (entity == null) return null;

         dynamic res = new ExpandoObject();

         foreach (ColumnAccessPath item in columnDictionary.Values)
         {
            // subObj starts at the root and moves down one level for each entity-typed step, so
            // paths that share a prefix write into the same nested expando.
            dynamic subObj = res;

            // The first element of the sequence is skipped, and each remaining element is passed
            // to ManagedEntityUtils as the path for one step.
            foreach (string path in item.AccessPathSequential.Skip(1))
            {
               ColumnAttribute columnAttribute = ManagedEntityUtils.GetColumnAttribute(path);
               object value = ManagedEntityUtils.GetPropertyValue((IManagedEntity)entity, path);

               // A null value ends this path with no key added at this level, so the expando lacks
               // the property rather than holding null.
               if (value == null) break;

               // ExpandoObject implements IDictionary<string, object>, which lets members be added
               // and looked up by name.
               var dynamicDict = (IDictionary<string, object>) subObj;

               // Entity-typed properties become nested expandos and are reused when an earlier
               // path already made them. For two paths through the same entity property, the first
               // creates the nested expando and the second finds it by name and adds its leaf
               // beside the first.
               if (DbTypeUtils.IsEntityClass(columnAttribute.Property.PropertyType))
               {
                  string propName = columnAttribute.Property.Name;
                  if (!dynamicDict.ContainsKey(propName))
                  {
                     subObj = new ExpandoObject();
                     dynamicDict.Add(propName, subObj);
                  }
                  else
                  {
                     subObj = dynamicDict[propName];
                  }
               }
               else
               {
                  // Leaves are added with Add, so a second path ending at the same property name
                  // at this level throws ArgumentException.
                  dynamicDict.Add(columnAttribute.Property.Name, value);
                  // The path ends at the first non-entity value, and any later steps are ignored.
                  break;
               }
            }
         }

         return res;
      }

      public static dynamic EntitySerialize(
         IEntity entity,
         IEnumerable<string> accessPaths)
      {
         Dictionary<string, ColumnAccessPath> columnDictionary = new Dictionary<string, ColumnAccessPath>();

         // The strings are used as given, without the expression parsing that the other overloads
         // perform.
         foreach (string ap in accessPaths)
         {
            List<string> sequential = ManagedEntityUtils.ParseAccessPathIncremental(ap);
            ColumnAccessPath cap = new ColumnAccessPath { AccessPath = ap, AccessPathSequential = sequential };

            columnDictionary.Add(ap, cap);
         }

         return EntitySerialize(entity, columnDictionary);
      }
   }
}
