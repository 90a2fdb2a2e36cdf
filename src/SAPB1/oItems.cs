/*
 * Wraps one SAP Business One item object from the shared company connection and moves values
 * between it and a tree of ObjetoVO descriptors by reflection. String paths such as
 * "Items.WhsInfo" pick either the item itself or one of its child line collections, both for
 * ordinary properties and for user-defined fields. GetPropiedades reads the loaded item (after
 * GetByKey) into the tree, copying line-based nodes once per line. SetPropiedades writes the tree
 * back before Adicionar or Actualizar commits it. Both walk the tree depth first, handling a node
 * before its children, and every SAP call that reports failure becomes an exception.
 */
namespace SAPB1
{
    using System.Collections.Generic;
    using System;
    using System.Reflection;
    using com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.VOs;
    using Common;

    public class oItems
    {
        /// <summary>
        /// Backing store for Items. The constructor fills it and the setter rejects null, so after
        /// construction every member can use it without a null check.
        /// </summary>
        private SAPbobsCOM.Items _items;

        public oItems()
        {
            try
            {
                // ConexionVO.Compania must already be connected. The cast assumes the returned
                // business object implements SAPbobsCOM.Items.
                this.Items = (SAPbobsCOM.Items)ConexionVO.Compania.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        public SAPbobsCOM.Items Items
        {
            get
            {
                return this._items;
            }

            set
            {
                // A null value throws ArgumentNullException and leaves the previous object in
                // place.
                if (value == null) 
                { 
                    throw new ArgumentNullException(); 
                }
                else 
                { 
                    this._items = value; 
                }
            }
        }

        public void Adicionar()
        {
            try
            {
                int resultado;
                // The DI API returns 0 on success. Any other value is turned into an exception
                // whose message holds the company's last error code on the first line and its
                // description on the second.
                resultado = this.Items.Add();
                if (resultado != 0)
                {
                    throw new Exception(ConexionVO.Compania.GetLastErrorCode() + System.Environment.NewLine + ConexionVO.Compania.GetLastErrorDescription());
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        public void Actualizar()
        {
            try
            {
                int resultado;
                // Update writes the changes to the item that GetByKey loaded. The same nonzero
                // check as Adicionar applies.
                resultado = this.Items.Update();
                if (resultado != 0)
                {
                    throw new Exception(ConexionVO.Compania.GetLastErrorCode() + System.Environment.NewLine + ConexionVO.Compania.GetLastErrorDescription());                        
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        public void Remover()
        {
            try
            {
                int resultado;
                // Remove acts on the item that GetByKey loaded. A nonzero result is reported with
                // the company's last error code and description.
                resultado = this.Items.Remove();
                if (resultado != 0)
                {
                    throw new Exception(ConexionVO.Compania.GetLastErrorCode() + System.Environment.NewLine + ConexionVO.Compania.GetLastErrorDescription());
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        public void Cancelar()
        {
            try
            {
                int resultado;
                // Cancel reports failure the same way as the other operations: a nonzero result
                // becomes an exception with the last error code and description.
                resultado = this.Items.Cancel();
                if (resultado != 0)
                {
                    throw new Exception(ConexionVO.Compania.GetLastErrorCode() + System.Environment.NewLine + ConexionVO.Compania.GetLastErrorDescription());
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        private void Cerrar()
        {
            try
            {
                int resultado;
                // Close reports failure like the public operations, with a message of error code,
                // new line, then description.
                resultado = this.Items.Close();
                if (resultado != 0)
                {
                    throw new Exception(ConexionVO.Compania.GetLastErrorCode() + System.Environment.NewLine + ConexionVO.Compania.GetLastErrorDescription());
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        public bool GetByKey(string unItemCode)
        {
            try
            {
                // Returns false when no item has that code. On true the item is loaded into Items,
                // so later reads, writes and Update act on it.
                return this.Items.GetByKey(unItemCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }  

        private object ObtenerObjeto(string unObjeto)
        {
            try
            {
                // Paths are compared exactly and case-sensitively. Each call reads through
                // this.Items, so a collection returned here is positioned on whatever line was
                // last selected. An unknown path yields null.
                if (unObjeto == "Items")
                {
                    return this.Items;
                }
                if (unObjeto == "Items.PriceList")
                {
                    return this.Items.PriceList;
                }
                if (unObjeto == "Items.WhsInfo")
                {
                    return this.Items.WhsInfo;
                }
                if (unObjeto == "Items.WhsInfo.ItemCycleCount")
                {
                    return this.Items.WhsInfo.ItemCycleCount;
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private SAPbobsCOM.Fields ObtenerObjetoCampoUsuario(string unObjeto)
        {
            try
            {
                // Uses the same path mapping as ObtenerObjeto but returns the UserFields
                // collection. For an unknown path it returns null, so a caller that goes on to
                // call Item on the result throws.
                if (unObjeto == "Items")
                {
                    return this.Items.UserFields.Fields;
                }
                if (unObjeto == "Items.PriceList")
                {
                    return this.Items.PriceList.UserFields.Fields;
                }
                if (unObjeto == "Items.WhsInfo")
                {
                    return this.Items.WhsInfo.UserFields.Fields;
                }
                if (unObjeto == "Items.WhsInfo.ItemCycleCount")
                {
                    return this.Items.WhsInfo.ItemCycleCount.UserFields.Fields;
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Método para obtener las diferentes propiedades de los objetos SAP
        /// </summary>
        public ITree<ObjetoVO> GetPropiedades(INode<ObjetoVO> unosObjetos, List<ObjetoVO> unosObjetosNuevos)
        {
            try
            {
                ObjetoVO copiaObjeto;
                PropertyInfo infoPropiedad;
                Type tipoObjeto;
                MethodInfo infoSetLine = null;

                //Recorrido de las propiedades de los objetos
                tipoObjeto = Type.GetType(unosObjetos.Data.NombreCompleto).GetInterfaces()[0];
                // Only line collections expose SetCurrentLine, so its presence decides between the
                // per-line branch and the single-object branch. The interface comes from the first
                // entry of GetInterfaces on the type named by NombreCompleto; a name that does not
                // resolve makes GetType return null and the call throw.
                infoSetLine = tipoObjeto.GetMethod("SetCurrentLine");
                if (infoSetLine != null)
                {
                    //Obtener el número de las líneas
                    infoPropiedad = tipoObjeto.GetProperty("Count");
                    int numeroLinea = Convert.ToInt32(infoPropiedad.GetValue(this.ObtenerObjeto(unosObjetos.Data.TipoObjeto.TipoObjeto), null));
                    numeroLinea--;
                    for (int indexLinea = numeroLinea;
                        indexLinea >= 0;
                        indexLinea--)
                    {
                        //Asignar valores
                        copiaObjeto = unosObjetos.Data.Copiar();
                        // Marks the original node as a template so SetPropiedades skips writing
                        // it. Only the copies carry line values.
                        unosObjetos.Data.EsPlantilla = true;
                        // Selects the line before the reads below, so each property returns that
                        // line's value.
                        infoSetLine.Invoke(this.ObtenerObjeto(unosObjetos.Data.TipoObjeto.TipoObjeto), new object[] { indexLinea });

                        // Values go into the copy, leaving the template's own values unchanged for
                        // the next line.
                        foreach (PropiedadVO unaPropiedad in copiaObjeto.Propiedades.Values)
                        {
                            if (unaPropiedad.TipoPropiedad.Nombre.Equals(TipoPropiedadVO.TiposObjetos.CampoUsuario.ToString()))
                            {
                                unaPropiedad.Valor = this.ObtenerObjetoCampoUsuario(unosObjetos.Data.TipoObjeto.TipoObjeto).Item(unaPropiedad.Nombre).Value;
                            }
                            else
                            {
                                infoPropiedad = tipoObjeto.GetProperty(unaPropiedad.Nombre);
                                unaPropiedad.Valor = infoPropiedad.GetValue(this.ObtenerObjeto(unosObjetos.Data.TipoObjeto.TipoObjeto), null);
                            }
                        }
                        unosObjetosNuevos.Add(copiaObjeto);
                        // Children are visited once per parent line while that line is selected. A
                        // nested collection such as ItemCycleCount under WhsInfo is therefore read
                        // for each warehouse line in turn, and all of its copies are appended to
                        // the same flat list.
                        foreach (INode<ObjetoVO> hijo in unosObjetos.DirectChildren.Nodes)
                        {
                            GetPropiedades(hijo, unosObjetosNuevos);
                        }
                    }
                }
                else
                {
                    // A node that is not a collection has its values written in place into its own
                    // ObjetoVO.
                    foreach (PropiedadVO unaPropiedad in unosObjetos.Data.Propiedades.Values)
                    {
                        if (unaPropiedad.TipoPropiedad.Nombre.Equals(TipoPropiedadVO.TiposObjetos.CampoUsuario.ToString()))
                        {
                            unaPropiedad.Valor = this.ObtenerObjetoCampoUsuario(unosObjetos.Data.TipoObjeto.TipoObjeto).Item(unaPropiedad.Nombre).Value;
                        }
                        else
                        {
                            infoPropiedad = tipoObjeto.GetProperty(unaPropiedad.Nombre);
                            unaPropiedad.Valor = infoPropiedad.GetValue(this.ObtenerObjeto(unosObjetos.Data.TipoObjeto.TipoObjeto), null);
                        }
                    }
                    foreach (INode<ObjetoVO> hijo in unosObjetos.DirectChildren.Nodes)
                    {
                        GetPropiedades(hijo, unosObjetosNuevos);
                    }
                }
                // The per-line copies reach the caller only through unosObjetosNuevos. The return
                // value is the tree that the starting node belongs to.
                return unosObjetos.Tree;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        private void AdicionarLineas(string unObjeto)
        {
            try
            {
                // Only the WhsInfo path appends a line. Any other path does nothing.
                if (unObjeto == "Items.WhsInfo")
                {
                    this.Items.WhsInfo.Add();
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        private void SetMetodoLinea(string unObjeto, int unaLinea)
        {
            try
            {
                // Only PriceList and WhsInfo are positioned. Any other path is a silent no-op.
                if (unObjeto == "Items.PriceList")
                {
                    this.Items.PriceList.SetCurrentLine(unaLinea);
                }
                if (unObjeto == "Items.WhsInfo")
                {
                    this.Items.WhsInfo.SetCurrentLine(unaLinea);
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        public void ActualizarCampoUsuario(INode<ObjetoVO> unosObjetos)
        {
            try
            {
                // Throws if the path is unknown or the object at that path has no U_Fuente user
                // field.
                this.ObtenerObjetoCampoUsuario(unosObjetos.Data.TipoObjeto.TipoObjeto).Item("U_Fuente").Value = "Replica_";
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Método para asociar los valores de las proiedades a los objetos SAP
        /// </summary>
        public bool SetPropiedades(INode<ObjetoVO> unosObjetos)
        {
            try
            {
                PropertyInfo infoPropiedad;
                Type tipoObjeto;
                MethodInfo infoSetLine = null, infoSet = null;
                //Recorrido de las propiedades de los objetos
                tipoObjeto = Type.GetType(unosObjetos.Data.NombreCompleto).GetInterfaces()[0];

                //Código para establecer las líneas de los objetos
                infoSetLine = tipoObjeto.GetMethod("SetCurrentLine");

                // Template nodes are not written, but their children are still visited below.
                if (!unosObjetos.Data.EsPlantilla)
                {
                    // For an update of a line collection, the node's NumeroLinea is selected first
                    // so the writes below change that existing line.
                    if (unosObjetos.Data.Actualizar)
                    {
                        if (infoSetLine != null)
                        {
                            this.SetMetodoLinea(unosObjetos.Data.TipoObjeto.TipoObjeto, unosObjetos.Data.NumeroLinea);
                        }
                    }

                    foreach (PropiedadVO unaPropiedad in unosObjetos.Data.Propiedades.Values)
                    {
                        //Asignar los valores a las propiedades de los objetos
                        if (unaPropiedad.TipoPropiedad.Nombre.Equals(TipoPropiedadVO.TiposObjetos.CampoUsuario.ToString()))
                        {
                            this.ObtenerObjetoCampoUsuario(unosObjetos.Data.TipoObjeto.TipoObjeto).Item(unaPropiedad.Nombre).Value = unaPropiedad.Valor;
                        }
                        else
                        {
                            // GetSetMethod returns only a public setter, so read-only properties
                            // are skipped without error. An unknown property name makes
                            // infoPropiedad null and throws.
                            infoPropiedad = Type.GetType(unosObjetos.Data.NombreCompleto).GetInterfaces()[0].GetProperty(unaPropiedad.Nombre);
                          
                            infoSet = infoPropiedad.GetSetMethod();
                            if (infoSet != null)//Si la propiedad tiene el método Set
                            {
                                infoPropiedad.SetValue(this.ObtenerObjeto(unosObjetos.Data.TipoObjeto.TipoObjeto), unaPropiedad.Valor, null);
                            }
                        }
                    }
                    // Add runs only after the values are written, so they land in the current line
                    // and the next node writes into the newly appended line.
                    if (infoSetLine != null)
                    {
                        if (unosObjetos.Data.Adicionar)
                        {
                            this.AdicionarLineas(unosObjetos.Data.TipoObjeto.TipoObjeto);
                        }
                    }
                }
                foreach (INode<ObjetoVO> hijo in unosObjetos.DirectChildren.Nodes)
                {
                    this.SetPropiedades(hijo);
                }
                // Every path that does not throw returns true, so the result carries no extra
                // information.
                return true;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Lists the user-defined fields of the object at the path. An unknown path gives an empty
        /// list, not null.
        /// </summary>
        public List<TipoPropiedadVO> ObtenerCamposUsuario(string unObjeto)
        {
            //Variables.
            int indexCampo;
            List<TipoPropiedadVO> camposUsuario = new List<TipoPropiedadVO>();
            TipoPropiedadVO unCampoUsuario;
            SAPbobsCOM.Fields propiedades;
            SAPbobsCOM.Field unaPropiedad;

            //Lógica
            propiedades = ObtenerObjetoCampoUsuario(unObjeto);

            if (propiedades != null)
            {
                // Fields are read by position from 0 to Count minus 1.
                for (indexCampo = 0; indexCampo < propiedades.Count; indexCampo++)
                {
                    unCampoUsuario = new TipoPropiedadVO();
                    unaPropiedad = propiedades.Item(indexCampo);
                    unCampoUsuario.Nombre = unaPropiedad.Name;
                    unCampoUsuario.Tipo.Nombre = unaPropiedad.Type.ToString();
                    // Tagging each entry as CampoUsuario is what later makes GetPropiedades and
                    // SetPropiedades route it through UserFields instead of reflection.
                    unCampoUsuario.TipoPropiedad = TipoPropiedadVO.TiposObjetos.CampoUsuario.ToString();

                    camposUsuario.Add(unCampoUsuario);
                }
            }

            return camposUsuario;
        }
    }
}
