/*
 * Keeps a list of entities shown in an Ext.Net grid and carries that list across postbacks in a
 * hidden field. The serialized collection is read lazily from the hidden field's stateless value,
 * which is MachineKey-protected. It is written back when the hidden field signals page load
 * complete. PrepareGrid builds the column metadata once per request and wires a remove command.
 * Add, update and remove change the server-side collection and queue client script calls that make
 * the same change in the grid.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

using Ext.Net;
using Parameter = Ext.Net.Parameter;

using Veltatec.Base.Utils;
using Veltatec.Serialization.Serializable;
using Veltatec.Serialization.Serializers;
using Veltatec.Domain.Contracts.Contracts;

using PelnoDex.Domain.Contracts;
using PelnoDex.Common.Info;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Entity.Controls.Utils;

namespace PelnoDex.Web.Gui.UserControls.Generic
{
	[ParseChildren(true)]
	[PersistChildren(false)]
	public partial class UcGenericEntityList : System.Web.UI.UserControl
	{
		#region PROPRIEDADES

		public string Title
		{
			get;
			set;
		}

		/// <summary>
		/// Set only by PrepareGrid; AddGrid, UpdateGrid and AddRangeGrid read its column metadata,
		/// so the grid must be prepared before they are called.
		/// </summary>
		public SearchConfig Configure { get; set; }
		public PelnoDexEntity EntityInstance { get; set; }
		/// <summary>
		/// Lets a page call PrepareGrid itself before OnLoad; OnLoad then skips it, which would
		/// otherwise add the columns and the command handler a second time.
		/// </summary>
		public bool IsGridPrepared { get; set; }

		#region ESCOPO DE PÁGINA

		public event Action<LoadGridEventArgs> OnLoadColumns;

		/// <summary>
		/// Per-request cache; null means the hidden field has not been read yet.
		/// </summary>
		EntitySerializableObjectCollection entitySerializedCollection;
		public PelnoDex.Web.UI.Entity.Controls.PHidden HiddenCommandList
		{
			get { return hiddenCommandList; }
			set { hiddenCommandList = value; }
		}

		public EntitySerializableObjectCollection EntitySerializedCollection
		{
			get
			{
				// Lookup order: cached value, then the hidden field (base64, unprotect, then unzip
				// and deserialize), then a new empty collection, so callers never get null.
				if (entitySerializedCollection != null)
					return entitySerializedCollection;

				if (HiddenCommandList.StatelessValue != null)
					entitySerializedCollection = BinarySerializer.DeserializeBase64Zipped<EntitySerializableObjectCollection>(UnprotectStatelessValue((string)HiddenCommandList.StatelessValue));

				return entitySerializedCollection ?? (entitySerializedCollection = new EntitySerializableObjectCollection());
			}
			set
			{
				entitySerializedCollection = value;
			}
		}

		/// <summary>
		/// Deserializes a new list on each call, so edits to the returned entities do not reach the
		/// stored collection.
		/// </summary>
		public List<T> GetEntityList<T>() where T : PelnoDexEntity
		{
			return EntitySerializer.EntitySerializableObjectCollectionDeserialize<T>(EntitySerializedCollection);
		}

		#endregion

		#endregion

		#region ON EVENTS

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Saving happens at page load complete, after event handlers have changed the
			// collection during the request.
			HiddenCommandList.OnPageLoadComplete = HiddenCommandList_OnPageLoadComplete;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (!IsGridPrepared)
				PrepareGrid();
		}

		#endregion

		#region PREPARAÇÃO DO GRID

		public LoadGridEventArgs PrepareGrid()
		{
			LoadGridEventArgs loadGridEventArgs = new LoadGridEventArgs();
			this.Configure = loadGridEventArgs.Configure;
			loadGridEventArgs.Configure.GridPanel = this.gridPanel;
			loadGridEventArgs.Configure.JsonReader = new JsonReader();
			// Rows arrive through script calls and AddRangeGrid, not through a store load.
			gridPanel.Store.Primary.AutoLoad = false;
			loadGridEventArgs.Configure.ColumnsMetaData = new ColumnMetaDataDictionary();
			loadGridEventArgs.Configure.JsonReader.IDProperty = Constants.PRIMARY_KEY_PROPERTY;
			loadGridEventArgs.Configure.EntityInstance = EntityInstance;

			// An attached handler must add every data column itself; the two default columns are
			// used only without one, and then EntityInstance must be set because its type name is
			// used.
			if (OnLoadColumns != null)
			{
				OnLoadColumns(loadGridEventArgs);
			}
			else
			{
				ControlUtils.AddColumn(loadGridEventArgs.Configure, EntityInstance.GetType().Name, new ColumnMetaData
				{
					Renderer = new DelegateTextRenderer(x => ((PelnoDexEntity)x).FirstKey.OnlyNumericChars()),
					Header = "Código",
					Width = 20
				});
				ControlUtils.AddColumn(loadGridEventArgs.Configure, EntityInstance.GetType().Name, new ColumnMetaData
				{
					Renderer = new DelegateTextRenderer(x => ((PelnoDexEntity)x).DefaultText),
					Header = Title
				});
			}
			// The remove column is added after the data columns, so it comes last in the grid.
			ImageCommandColumn imageCommandColumn = ControlUtils.AddImageCommandColumn(loadGridEventArgs.Configure.GridPanel, "", "remove", 30, false, Alignment.Right);
			ControlUtils.AddImageCommand(imageCommandColumn, "css-class-btnCancelar", "remove");
			this.gridPanel.DirectEvents.Command.Event += gridPanel_Command;
			// The clicked row's primaryKey is sent raw from the client record and read back in
			// gridPanel_Command.
			this.gridPanel.DirectEvents.Command.ExtraParams.Add(new Parameter("primaryKey", "record.data.primaryKey", ParameterMode.Raw));

			IsGridPrepared = true;

            return loadGridEventArgs;
        }

		#endregion

		/// <summary>
		/// Removes the row with the clicked key from the stored collection, then queues the
		/// matching removeGrid script.
		/// </summary>
		void gridPanel_Command(object sender, DirectEventArgs e)
		{
			string primaryKey = e.ExtraParams["primaryKey"];

			int index = EntitySerializedCollection.FindIndex(x => x.PrimaryKey == primaryKey);

			EntitySerializedCollection.RemoveAt(index);

			ControlUtils.Call(RemoveGrid(primaryKey));
		}

		/// <summary>
		/// After this, the getter yields a new empty collection, and that empty collection is what
		/// gets saved at page load complete.
		/// </summary>
		public void ClearData()
		{
			entitySerializedCollection = null;
			HiddenCommandList.StatelessValue = null;
			gridPanel.Store.Primary.RemoveAll();
		}

		public EntitySerializableObject AddGrid(string id, IEntity entityInstance)
		{
			// Whether a row is added or updated is decided by HandleGridChanges from the id's
			// presence in the collection.
			return HandleGridChanges(PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum.Incluir, Configure.ColumnsMetaData, id, entityInstance);
		}

		public EntitySerializableObject UpdateGrid(string id, IEntity entityInstance)
		{
			return HandleGridChanges(PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum.Editar, Configure.ColumnsMetaData, id, entityInstance);
		}

		public void AddRangeGrid(IEnumerable<IEntity> entityList)
		{
			HiddenCommandList.HasDataChanged = true;
			// Replaces the whole collection rather than appending, and sends all rows to the grid
			// in one call.
			EntitySerializedCollection = EntitySerializer.EntityCollectionSerialize(entityList);
			PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel.AddRangeGrid(gridPanel, PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel.GetJsonData(Configure, entityList, Configure.GetAccessPaths(true)));
		}

		/// <summary>
		/// Builds the script text and marks the hidden field as changed.
		/// </summary>
		private string AddGrid(IEntity entity, string idValue = null)
		{
			HiddenCommandList.HasDataChanged = true;
			return string.Format("addGrid('" + gridPanel.ClientID + "', {0});", ControlUtils.GetJsonData(Configure, entity, idValue));
		}

		private string UpdateGrid(IEntity entity, string idValue = null)
		{
			HiddenCommandList.HasDataChanged = true;
			return string.Format("updateGrid('" + gridPanel.ClientID + "', '{0}', {1});", idValue, ControlUtils.GetJsonData(Configure, entity, idValue));
		}

		private string RemoveGrid(string idValue)
		{
			HiddenCommandList.HasDataChanged = true;
			return string.Format("removeGrid('" + gridPanel.ClientID + "', '{0}');", idValue);
		}

		public EntitySerializableObject HandleGridChanges(PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum operacaoTipoEnum, ColumnMetaDataDictionary columnsMetaData, string idValue, IEntity entityInstance)
		{
			EntitySerializableObject entitySerializableObject;

			try
			{
				entitySerializableObject = EntitySerializer.EntitySerialize(entityInstance);

				// The id passed in is used only when serialization gave no key, while the lookup
				// below always uses idValue.
				entitySerializableObject.PrimaryKey = entitySerializableObject.PrimaryKey ?? idValue;

				int index = EntitySerializedCollection.FindIndex(x => x.PrimaryKey == idValue);

				// Example: with keys "3" and "5" stored, idValue "5" gives index 1 and the entry
				// is replaced and updateGrid is queued; idValue "7" gives -1, so the entry is
				// appended and addGrid is queued.
				bool policyGroupsHasChanges = index == -1;

				if (policyGroupsHasChanges)
				{
					this.EntitySerializedCollection.Add(entitySerializableObject);
					ControlUtils.Call(AddGrid(entityInstance, idValue));
				}
				else
				{
					this.EntitySerializedCollection[index] = entitySerializableObject;
					ControlUtils.Call(UpdateGrid(entityInstance, idValue));
				}
			}
			catch
			{
				// Any failure, including a failing script call, is replaced by this general
				// exception, and the original one is not attached.
				throw new Exception("Houve um erro ao incluir o objeto no Grid.");
			}

			return entitySerializableObject;
		}

		private void HiddenCommandList_OnPageLoadComplete()
		{
			// Protecting after zipping means the stored string is base64 of protected bytes that
			// wrap the base64 zipped payload.
			HiddenCommandList.StatelessValue = ProtectStatelessValue(BinarySerializer.SerializeBase64Zipped(EntitySerializedCollection));
		}

		private static string ProtectStatelessValue(string value)
		{
			byte[] data = System.Text.Encoding.UTF8.GetBytes(value);
			// The purpose string binds the data to this control's type name, so the value
			// unprotects only with that same purpose.
			return Convert.ToBase64String(System.Web.Security.MachineKey.Protect(data, typeof(UcGenericEntityList).FullName));
		}

		private static string UnprotectStatelessValue(string value)
		{
			byte[] data = System.Web.Security.MachineKey.Unprotect(Convert.FromBase64String(value), typeof(UcGenericEntityList).FullName);
			// A null result becomes a CryptographicException, so the getter never deserializes
			// data that failed to unprotect.
			if (data == null)
				throw new System.Security.Cryptography.CryptographicException();
			return System.Text.Encoding.UTF8.GetString(data);
		}
	}
}
