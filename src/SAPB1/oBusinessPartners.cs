/*
 * Wraps one SAP Business One DI API business partner object, taken from the shared company
 * connection, and exposes its add, update, remove, cancel, close and key lookup calls, turning any
 * nonzero return code into an exception built from the company's last error code and description.
 * A tree of ObjetoVO nodes describes the partner and its line collections. GetPropiedades reads
 * the loaded record into that tree by reflection, and SetPropiedades writes the tree back into the
 * DI object. A record must be loaded with GetByKey before reading, and written values reach the
 * database only through Adicionar or Actualizar.
 */
using System;
using SAPbobsCOM;
using System.Reflection;
using com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.VOs;
using Common;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;


namespace SAPB1
{
    public class oBusinessPartners
    {
        #region Atributos

        /// <summary>
        /// The single DI object that every method here reads or writes; sub-collections and user
        /// fields are reached through it, so all line work shares its current-line position.
        /// </summary>
        private SAPbobsCOM.BusinessPartners _businesspartners;

        #endregion
        #region Constructor
        public oBusinessPartners()
        {
            try
            {
                // Depends on ConexionVO.Compania already being set; the property setter rejects a
                // null result with ArgumentNullException.
                Businesspartners = (SAPbobsCOM.BusinessPartners)
                    ConexionVO.Compania.GetBusinessObject(
                    SAPbobsCOM.BoObjectTypes.oBusinessPartners);
            }
            catch (Exception ex) { throw ex; }
        }
        #endregion

        #region PropiedadesSAP

        public SAPbobsCOM.BusinessPartners Businesspartners
        {
            get
            {
                return _businesspartners;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException();
                }
                _businesspartners = value;
            }
        }

        #endregion
        #region Metodos


        public void Adicionar()
        {
            try
            {
                int retorno;
                // The DI API reports failure as a nonzero return rather than by throwing, so the
                // company's last error is read straight afterwards to build the message (code,
                // newline, description).
                retorno = Businesspartners.Add();
                if (retorno != 0)
                {
                    throw (new Exception(ConexionVO.Compania.GetLastErrorCode() + Environment.NewLine + ConexionVO.Compania.GetLastErrorDescription()));

                }
            }
            catch (Exception ex) { throw ex; }
        }
        public void Actualizar()
        {
            try
            {
                int retorno;
                // Same error pattern as Adicionar; it applies to the record currently loaded, for
                // example after GetByKey.
                retorno = Businesspartners.Update();
                if (retorno != 0)
                {
                    throw (new Exception(ConexionVO.Compania.GetLastErrorCode() + Environment.NewLine + ConexionVO.Compania.GetLastErrorDescription()));
                }
            }
            catch (Exception ex) { throw ex; }
        }
        public void Remover()
        {
            try
            {
                int retorno;
                retorno = Businesspartners.Remove();
                if (retorno != 0)
                {
                    throw (new Exception(ConexionVO.Compania.GetLastErrorCode() + Environment.NewLine + ConexionVO.Compania.GetLastErrorDescription()));
                }
            }
            catch (Exception ex) { throw ex; }
        }
        public void Cancelar()
        {
            try
            {
                int retorno;
                retorno = Businesspartners.Cancel();
                if (retorno != 0)
                {
                    throw (new Exception(ConexionVO.Compania.GetLastErrorCode() + Environment.NewLine + ConexionVO.Compania.GetLastErrorDescription()));
                }
            }
            catch (Exception ex) { throw ex; }
        }
        private void Cerrar()
        {
            try
            {

                int retorno;
                retorno = Businesspartners.Close();
                if (retorno != 0)
                {
                    throw (new Exception(ConexionVO.Compania.GetLastErrorCode() + Environment.NewLine + ConexionVO.Compania.GetLastErrorDescription()));
                }
            }
            catch (Exception ex) { throw ex; }
        }
        public bool GetByKey(string unCardCode)
        {
            try
            {
                // A true result loads the record into the wrapped object, and later GetPropiedades
                // calls read from it; false leaves nothing loaded and does not throw.
                return Businesspartners.GetByKey(unCardCode);
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Maps a path-style name to the DI object or sub-collection that reflection reads or
        /// writes. The match is exact and case-sensitive, and any other name returns null.
        /// </summary>
        private object ObtenerObjeto(string unObjeto)
        {
            try
            {
                if (unObjeto == "BusinessPartners")
                {
                    return Businesspartners;
                }
                if (unObjeto == "BusinessPartners.ContactEmployees")
                {
                    return Businesspartners.ContactEmployees;
                }
                if (unObjeto == "BusinessPartners.Addresses")
                {
                    return Businesspartners.Addresses;
                }
                if (unObjeto == "BusinessPartners.AccountRecivablePayables")
                {
                    return Businesspartners.AccountRecivablePayables;
                }
                if (unObjeto == "BusinessPartners.BPPaymentMethods")
                {
                    return Businesspartners.BPPaymentMethods;
                }
                if (unObjeto == "BusinessPartners.BPWithholdingTax")
                {
                    return Businesspartners.BPWithholdingTax;
                }
                if (unObjeto == "BusinessPartners.BPPaymentDates")
                {
                    return Businesspartners.BPPaymentDates;
                }
                if (unObjeto == "BusinessPartners.BPBankAccounts")
                {
                    return Businesspartners.BPBankAccounts;
                }
                if (unObjeto == "BusinessPartners.FiscalTaxID")
                {
                    return Businesspartners.FiscalTaxID;
                }

                return null;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Same name mapping, returning the user-field collection of that object. Names not listed
        /// here return null, and ObtenerCamposUsuario turns that into an empty list.
        /// </summary>
        private SAPbobsCOM.Fields ObtenerObjetoCampoUsuario(string unObjeto)
        {
            try
            {
                if (unObjeto == "BusinessPartners")
                {
                    return Businesspartners.UserFields.Fields;

                }
                if (unObjeto == "BusinessPartners.ContactEmployees")
                {
                    return Businesspartners.ContactEmployees.UserFields.Fields;

                }
                if (unObjeto == "BusinessPartners.Addresses")
                {
                    return Businesspartners.Addresses.UserFields.Fields;

                }
                if (unObjeto == "BusinessPartners.BPPaymentMethods")
                {
                    return Businesspartners.BPPaymentMethods.UserFields.Fields;

                }
                if (unObjeto == "BusinessPartners.BPWithholdingTax")
                {
                    return Businesspartners.BPWithholdingTax.UserFields.Fields;

                }
                if (unObjeto == "BusinessPartners.BPPaymentDates")
                {
                    return Businesspartners.BPPaymentDates.UserFields.Fields;

                }
                if (unObjeto == "BusinessPartners.BPBankAccounts")
                {
                    return Businesspartners.BPBankAccounts.UserFields.Fields;

                }
                if (unObjeto == "BusinessPartners.FiscalTaxID")
                {
                    return Businesspartners.FiscalTaxID.UserFields.Fields;

                }

                return null;
            }
            catch (Exception ex) { throw ex; }
        }

        public ITree<ObjetoVO> GetPropiedades(INode<ObjetoVO> unosObjetos, List<ObjetoVO> unosObjetosNuevos)
        {
            try
            {
                Type tipoObject;
                // The first interface of the named runtime type is taken as the one that declares
                // the DI properties, and every later GetProperty lookup is done on it.
                tipoObject = Type.GetType(unosObjetos.Data.NombreCompleto).GetInterfaces()[0];
                MethodInfo setFila = tipoObject.GetMethod("SetCurrentLine");
                // Only line collections expose SetCurrentLine, so this separates multi-row
                // collections from the single header object.
                if (setFila != null)
                {
                    PropertyInfo propiedad = tipoObject.GetProperty("Count");
                    int cantidadFilas = Convert.ToInt32(propiedad.GetValue(ObtenerObjeto(unosObjetos.Data.TipoObjeto.TipoObjeto), null));
                    // Rows are visited from last to first. With Count 3 the loop runs for rows 2,
                    // 1 and 0 and appends three copies in that order. With Count 0 it starts at -1
                    // and never runs, so no copies are added and child nodes are not visited.
                    cantidadFilas--;
                    for (int indiceFila = cantidadFilas; indiceFila >= 0; indiceFila--)
                    {
                        // Each row gets its own copy of the node's ObjetoVO, so the node itself
                        // stays unfilled and serves as a template.
                        ObjetoVO objeto = unosObjetos.Data.Copiar();
                        // Marking the source node as a template makes SetPropiedades skip writing
                        // it later while still descending into its children.
                        unosObjetos.Data.EsPlantilla = true;
                        // Moves the collection's cursor, so the property reads below return this
                        // row's values.
                        setFila.Invoke(ObtenerObjeto(unosObjetos.Data.TipoObjeto.TipoObjeto), new object[] { indiceFila });
                        foreach (var oProp in objeto.Propiedades.Values)
                        {
                            if (oProp.TipoPropiedad.Nombre.Equals(TipoPropiedadVO.TiposObjetos.CampoUsuario.ToString()))
                            {
                                // User fields are not CLR properties of the interface, so they are
                                // read by name through Fields.Item.
                                oProp.Valor = ObtenerObjetoCampoUsuario(unosObjetos.Data.TipoObjeto.TipoObjeto).Item(oProp.Nombre).Value;
                            }
                            else
                            {
                                PropertyInfo propiedadObjeto = tipoObject.GetProperty(oProp.Nombre);
                                oProp.Valor = propiedadObjeto.GetValue(ObtenerObjeto(unosObjetos.Data.TipoObjeto.TipoObjeto), null);
                            }

                        }
                        unosObjetosNuevos.Add(objeto);
                        // Children are recursed once per parent row, so a child collection is read
                        // again for every row of its parent and its copies follow each parent copy
                        // in the output list.
                        foreach (var oHijo in unosObjetos.DirectChildren.Nodes)
                        {
                            GetPropiedades(oHijo, unosObjetosNuevos);
                        }
                    }

                }
                else
                {

                    // Single object: values are written into the node's own ObjetoVO, and nothing
                    // is added to unosObjetosNuevos for it.
                    foreach (var oProp in unosObjetos.Data.Propiedades.Values)
                    {
                        if (oProp.TipoPropiedad.Nombre.Equals(TipoPropiedadVO.TiposObjetos.CampoUsuario.ToString()))
                        {
                            oProp.Valor = ObtenerObjetoCampoUsuario(unosObjetos.Data.TipoObjeto.TipoObjeto).Item(oProp.Nombre).Value;

                        }
                        else
                        {
                            PropertyInfo propiedad = tipoObject.GetProperty(oProp.Nombre);
                            oProp.Valor = propiedad.GetValue(ObtenerObjeto(unosObjetos.Data.TipoObjeto.TipoObjeto), null);

                        }

                    }
                    foreach (var oHijo in unosObjetos.DirectChildren.Nodes)
                    {
                        GetPropiedades(oHijo, unosObjetosNuevos);
                    }
                }

                // Returns the tree the node belongs to; the row copies reach the caller only
                // through unosObjetosNuevos.
                return unosObjetos.Tree;
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Appends a new line to the named collection. "BusinessPartners" and unknown names match
        /// nothing and do nothing.
        /// </summary>
        private void AdicionarLineas(string unObjeto)
        {
            try
            {
                if (unObjeto == "BusinessPartners.ContactEmployees")
                {

                    Businesspartners.ContactEmployees.Add();
                }
                if (unObjeto == "BusinessPartners.Addresses")
                {

                    Businesspartners.Addresses.Add();
                }
                if (unObjeto == "BusinessPartners.AccountRecivablePayables")
                {

                    Businesspartners.AccountRecivablePayables.Add();
                }
                if (unObjeto == "BusinessPartners.BPPaymentMethods")
                {

                    Businesspartners.BPPaymentMethods.Add();
                }
                if (unObjeto == "BusinessPartners.BPWithholdingTax")
                {

                    Businesspartners.BPWithholdingTax.Add();
                }
                if (unObjeto == "BusinessPartners.BPPaymentDates")
                {

                    Businesspartners.BPPaymentDates.Add();
                }
                if (unObjeto == "BusinessPartners.BPBankAccounts")
                {

                    Businesspartners.BPBankAccounts.Add();
                }
                if (unObjeto == "BusinessPartners.FiscalTaxID")
                {

                    Businesspartners.FiscalTaxID.Add();
                }

            }
            catch (Exception ex) { throw ex; }
        }

        public bool SetPropiedades(INode<ObjetoVO> unosObjetos)
        {
            try
            {
                MethodInfo setPropiedad = null;
                MethodInfo setFila;


                Type tipo = Type.GetType(unosObjetos.Data.NombreCompleto).GetInterfaces()[0];
                setFila = tipo.GetMethod("SetCurrentLine");
                // Template nodes produced by GetPropiedades are not written, so a tree read back
                // and passed in unchanged writes only its copied rows and non-line objects.
                if (!unosObjetos.Data.EsPlantilla)
                {
                    foreach (var prop in unosObjetos.Data.Propiedades.Values)
                    {
                        if (prop.TipoPropiedad.Nombre.Equals(TipoPropiedadVO.TiposObjetos.CampoUsuario.ToString()))
                        {
                            ObtenerObjetoCampoUsuario(unosObjetos.Data.TipoObjeto.TipoObjeto).Item(prop.Nombre).Value = prop.Valor;

                        }
                        else
                        {
                            PropertyInfo propiedad;
                            // Resolves the property on the same first interface as tipo.
                            // Properties without a public setter are skipped silently, so
                            // read-only values in the tree never cause an error.
                            propiedad = Type.GetType(unosObjetos.Data.NombreCompleto).GetInterfaces()[0].GetProperty(prop.Nombre);
                            setPropiedad = propiedad.GetSetMethod();
                            if (setPropiedad != null)
                            {
                                propiedad.SetValue(ObtenerObjeto(unosObjetos.Data.TipoObjeto.TipoObjeto), prop.Valor, null);
                            }

                        }
                    }

                    // For a line collection the values are written before AdicionarLineas, so this
                    // node fills the current line and a further line is then appended for the next
                    // node that targets the same collection.
                    if (setFila != null)
                    {
                        AdicionarLineas(unosObjetos.Data.TipoObjeto.TipoObjeto);
                    }
                }

                // Children are processed after the parent's values and any line append, and this
                // happens even when the parent is a template.
                foreach (var oHijo in unosObjetos.DirectChildren.Nodes)
                {
                    SetPropiedades(oHijo);
                }
                // Always true on completion; every failure is raised as an exception.
                return true;

            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Lists the user fields defined on the named object as TipoPropiedadVO entries, in the
        /// collection's index order.
        /// </summary>
        public List<TipoPropiedadVO> ObtenerCamposUsuario(string unObjeto)
        {
            List<TipoPropiedadVO> listaCampos = new List<TipoPropiedadVO>();
            Fields campos = ObtenerObjetoCampoUsuario(unObjeto);
            if (campos != null)
            {
                for (int indiceCampo = 0; indiceCampo < campos.Count; indiceCampo++)
                {
                    TipoPropiedadVO unCampo = new TipoPropiedadVO();
                    Field campoSAP = campos.Item(indiceCampo);
                    unCampo.Nombre = campoSAP.Name;
                    // Stores the DI field type enum as its name text.
                    unCampo.Tipo.Nombre = campoSAP.Type.ToString();
                    // Tagging the entry as CampoUsuario makes GetPropiedades and SetPropiedades
                    // route it through Fields.Item instead of reflection.
                    unCampo.TipoPropiedad = TipoPropiedadVO.TiposObjetos.CampoUsuario.ToString();
                    listaCampos.Add(unCampo);

                }
            }
            return listaCampos;
        }

        #endregion
    }
}
