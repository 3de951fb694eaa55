/*
 * Base for user controls that host an in-memory detail grid of serialized entities and write those
 * entities to the database against a father entity. Most members forward to the abstract
 * EntityGridUnpersistent, so a subclass must return a live grid from it before OnInit runs,
 * because OnInit subscribes LoadGrid, SetCriteria and GetExpressions to the grid's events. The
 * criteria that tie rows to the father come from an overridden GetCriteria or, when that returns
 * null, from GetCriteriaDelegate. SaveEntity reads the rows not flagged as deleted, points each at
 * the father, saves them, and then deletes stored rows whose ids were collected in
 * HiddenEntitiesToDelete.
 */
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Serialization.Serializable;
using Veltatec.Serialization.Serializers;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using System.Web.UI;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Utils;
using Ext.Net;

namespace PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail
{
    public abstract class UcGridUnpersistentBaseControl : UcGridBaseControl
    {
        /// <summary>
        /// Delegate utilizado para especificar o critério definido esternamente ao componente.
        /// Método SetCriteria deve ser sobrescrito na páginas herdeiras para chamar o método padrão de obtenção do critério.
        /// Ex: GetCriteriaDelegate = GetCriteria;
        /// </summary>
        public System.Func<DetachedCriteria> GetCriteriaDelegate;

        public abstract UcGridUnpersistentBase EntityGridUnpersistent { get; }

        public virtual string GetSelectedId { get { return EntityGridUnpersistent.GetSelectedId; } }

        public virtual int GetSelectedIndex { get { return EntityGridUnpersistent.GetSelectedIndex; } }

        public virtual T GetSelectedEntity<T>() where T : PelnoDexEntity
        {
            // Looks up the selected id in the dictionary built from the full collection, not the
            // filtered list. A selected id missing from it throws KeyNotFoundException, and the
            // cast throws if the stored entity is not a T.
            return (T)(object)GetEntityDictionary()[GetSelectedId];
        }
        
        public virtual PHidden HiddenEntitiesToDelete { get { return EntityGridUnpersistent.HiddenEntitiesToDelete; } set { EntityGridUnpersistent.HiddenEntitiesToDelete = value; } }
        public virtual PHidden HiddenCommandList { get { return EntityGridUnpersistent.HiddenCommandList; } set { EntityGridUnpersistent.HiddenCommandList = value; } }
        public virtual string FatherEntityKeyValuesSerialized { get { return EntityGridUnpersistent.FatherEntityKeyValuesSerialized; } set { EntityGridUnpersistent.FatherEntityKeyValuesSerialized = value; } }
        public virtual MasterPage Master { get { return EntityGridUnpersistent.Master; } set { EntityGridUnpersistent.Master = value; } }
        public virtual EntitySerializableObjectCollection EntitySerializedCollection { get { return EntityGridUnpersistent.EntitySerializedCollection; } }

        /// <summary>
        /// Its keys must match what GetSelectedId returns, because GetSelectedEntity indexes it
        /// directly with that value.
        /// </summary>
        public virtual Dictionary<string, PelnoDexEntity> GetEntityDictionary()
        {
            return EntitySerializer.EntitySerializableObjectDictionaryDeserialize<PelnoDexEntity>(this.EntitySerializedCollection);
        }

        public virtual List<PelnoDexEntity> GetEntityList()
        {
            // Rows flagged IsDeleted are skipped, so rows removed in the grid are neither returned
            // nor saved by SaveEntity.
            return EntitySerializer.EntitySerializableObjectCollectionDeserialize<PelnoDexEntity>(this.EntitySerializedCollection.Where(x=>!x.IsDeleted));
        }

        public virtual List<T> GetEntityList<T>() where T: PelnoDexEntity
        {
            // Same IsDeleted filter as the untyped overload, deserialized as T instead of
            // PelnoDexEntity.
            return EntitySerializer.EntitySerializableObjectCollectionDeserialize<T>(this.EntitySerializedCollection.Where(x => !x.IsDeleted));
        }

        public virtual void ClearData()
        {
            EntityGridUnpersistent.ClearData();
        }

        /// <summary>
        /// Método deve ser sobrescrito nas subclasses se deseja preencher os critérios externamente.
        /// Caso não se deseje sobrescrever, o campo "GetCriteriaDelegate" pode ser preenchido diretamente na página como o delegate "GetCriteriaDefault"
        /// Ex: GetCriteriaDelegate = GetCriteria          
        /// Neste caso, neste método, basta atribuir "GetCriteriaDelegate" a este evento.       
        /// Ex: EntityGridUnpersistent.OnSetCriteria += (args) => {args.Criteria = GetCriteriaDelegate();};       
        /// </summary>
        /// <param name="args"></param>
        public virtual void SetCriteria(CriteriaEventArgs args)
        {
            // Obtem a expressão a partir da coluna pai do grid, contida no fathereEntity
            args.Criteria = GetProperCriteria(args.FatherEntity);
        }

        /// <summary>
        /// Answers OnGetExpressions once OnInit subscribes it. The base returns null, so subclasses
        /// override it to supply expressions for the father entity.
        /// </summary>
        public virtual IEnumerable<System.Linq.Expressions.Expression<System.Func<object>>> GetExpressions(IEntity fatherEntity)
        {
            return null;
        }

        /// <summary>
        /// First source checked by GetProperCriteria; returning null here lets GetCriteriaDelegate
        /// be tried next.
        /// </summary>
        public virtual DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            return null;
        }

        /// <summary>
        /// Order of precedence: GetCriteria's result wins. The delegate runs only when that result
        /// is null and the delegate is set; otherwise null is returned. SaveEntity uses the result
        /// both for the bulk delete and to restrict single deletions to the father.
        /// </summary>
        public DetachedCriteria GetProperCriteria(IEntity fatherEntity)
        {
            DetachedCriteria criteria = GetCriteria(fatherEntity);

            if (criteria == null && GetCriteriaDelegate != null)
            {
                criteria = GetCriteriaDelegate();
            }

            return criteria;
        }

        /// <summary>
        /// Subscriptions go straight to the grid's event, so EntityGridUnpersistent must already
        /// exist when a handler is added or removed.
        /// </summary>
        public event EventHandler OnStoreChangeEvent
        {
            add
            {
                EntityGridUnpersistent.OnStoreChangeEvent += value;
            }
            remove
            {
                EntityGridUnpersistent.OnStoreChangeEvent -= value;
            }
        }

        protected virtual void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Connects the grid's requests for loading, criteria and expressions to this control's
        /// virtual methods, so overrides of SetCriteria or GetExpressions take effect without any
        /// further wiring.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.EntityGridUnpersistent.OnLoadGrid += LoadGrid;
            this.EntityGridUnpersistent.OnSetCriteria += SetCriteria;
            this.EntityGridUnpersistent.OnGetExpressions += GetExpressions;
        }

        /// <summary>
        /// Salva as entidades do grid se a coluna correspondente a entidade pai for BelongsTo.
        /// Depois do método ser utilizado, o fluxo das operações deve ser verificado.  
        /// </summary>
        /// <param name="em">Entity Manager</param>
        /// <param name="fatherEntity">Entidade pai</param>
        /// <param name="deleteAll">Se TRUE, remove todas as entidades do banco de dados que são ligadas ao objeto pai</param>
        public virtual List<PelnoDexEntity> SaveEntity(IEntityManager em, IEntity fatherEntity, bool deleteAll = false)
        {
            // Se a coluna pai do grid for do tipo "BelongsTo"
            if (EntityGridUnpersistent.FatherDataColumn is BelongsToAttribute)
            {
                // The criteria are fetched once and reused for both the bulk delete and each
                // single deletion below.
                List<PelnoDexEntity> list = this.GetEntityList();
                DetachedCriteria fatherCriteria = this.GetProperCriteria(fatherEntity);

                // With deleteAll, every stored row matching the father criteria is removed first,
                // and the grid rows are then saved again.
                if (deleteAll)
                {
                    // Remove os objetos do grid do BD
                    em.Delete(this.EntityGridUnpersistent.EntityInstance, fatherCriteria);
                }
                // Atribui ao objeto do grid a entidade pai
                foreach (var entityInOrm in list)
                {
                    // Only under deleteAll is each entity reset with MakeUnloaded before saving,
                    // following the bulk delete above.
                    if (deleteAll) entityInOrm.MakeUnloaded();

                    // Sets the father property on each row through reflection, so every saved row
                    // points at fatherEntity.
                    EntityGridUnpersistent.FatherDataColumn.Property.SetValue(entityInOrm, fatherEntity, null);

                    // Salva o objeto do grid
                    em.Save(entityInOrm);
                }

                // *** Delete ***
                // Somente remove objetos cujos ids estão em "HiddenEntitiesToDelete" e que pertencem à entidade pai
                if (!string.IsNullOrEmpty(HiddenEntitiesToDelete.StatelessValue.FormatString()))
                {
                    // Ids are separated by '@', and empty pieces are skipped. For example,
                    // "12@@15" splits into "12", "" and "15", so only two lookups run.
                    foreach (var id in HiddenEntitiesToDelete.StatelessValue.FormatString().Split('@'))
                    {
                        if (!string.IsNullOrEmpty(id))
                        {
                            // Each id becomes key criteria for the grid's entity type, which are
                            // combined with the father criteria before the lookup.
                            var remove = EntityUtils.GetEntityByCriteria<IEntity>(em, this.EntityGridUnpersistent.EntityInstance,
                                                                                  EntityGridUnpersistent.EntityInstance.GetAccessPathsPrimaryKeyPrimitive(),
                                                                                  DetachedCriteria.NewFromKeys<IEntity>(this.EntityGridUnpersistent.EntityInstance, id).Concat(fatherCriteria));

                            // A lookup that finds nothing is skipped without error.
                            if (remove != null) em.Delete(remove);
                        }
                    }
                }


                return list;
            }

            // For any father column that is not BelongsTo, nothing is saved or deleted and callers
            // receive null.
            return null;
        }
    }
}
