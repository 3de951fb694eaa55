/*
 * Grid page model for product groups that defines its two columns, code and description, in the
 * constructor. Each column reads its value through a lambda over the inherited Entity.
 */
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using System.Collections.Generic;
using System.Web;

namespace PelnoDex.Web.Models.Cadastros.Produto
{
    public class CadastroProdutoGrupoViewModel : GridViewModel<ProdutoGrupoVO>
    {
        public CadastroProdutoGrupoViewModel()
        {
            // The lambdas capture this local, so they keep pointing at the entity that existed at
            // construction even if the Entity property is later replaced.
            var entityInstance = Entity;

            ColumnData.Columns = new List<ColumnMetaData>
                                {
                                    new ColumnMetaData
                                    {
                                        Expression = () => entityInstance.Id,
                                        Header = "Código",
                                        Width = 100
                                    }
                                    ,
                                    new ColumnMetaData
                                    {
                                        
                                        Width=0,
                                        Expression = () => entityInstance.Descricao,
                                        Header = "Descrição"
                                    }
                                };
        }
    }
}
