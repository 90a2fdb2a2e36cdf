/*
 * Generates wrapper classes for SAP objects as C# source and compiles each one into its own
 * library. CrearClase reads the embedded template "Plantilla.txt" and fills it from a ClaseVO: one
 * using line per namespace, plus one field and one creation statement per CampoVO. It writes the
 * result as a .cs file and compiles it into a .dll beside it with CSharpCodeProvider. BuscarClase
 * checks whether that .dll exists, so a caller can skip CrearClase once the library is built. Both
 * methods get the path from RutaClase.
 */
namespace com.brimerel.lanbeVex.SAP.Componentes.GeneradorCodigo.Modelo.Controlador
{
    using System;
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.IO;
    using System.Text;
    using Microsoft.CSharp;
    using com.brimerel.lanbeVex.SAP.Componentes.GeneradorCodigo.Modelo.VOs;

    /// <summary>
    /// Genera y compila los wrappers de los objetos SAP en la carpeta LibreriasObjetos
    /// </summary>
    public static class Controlador
    {
        #region Metodos

        /// <summary>
        /// Indica si la librería de la clase ya existe
        /// </summary>
        public static bool BuscarClase(ClaseVO unaClase)
        {
            return File.Exists(RutaClase(unaClase) + ".dll");
        }

        /// <summary>
        /// Escribe el código de la clase a partir de la plantilla y lo compila en su librería;
        /// el primer campo es el objeto SAP que maneja la clase
        /// </summary>
        public static void CrearClase(ClaseVO unaClase)
        {
            try
            {
                // Resolves the configured path against the current directory, so the .cs file, the
                // compiler's output assembly and the created folder all name the same absolute
                // location.
                string unaRuta = Path.GetFullPath(RutaClase(unaClase));
                StringBuilder unosUsing = new StringBuilder();
                StringBuilder unosCampos = new StringBuilder();
                StringBuilder unaCreacion = new StringBuilder();
                string unCodigo;
                foreach (string unUsing in unaClase.ColeccionUsing)
                {
                    unosUsing.AppendLine("using " + unUsing + ";");
                }
                foreach (CampoVO unCampo in unaClase.Campos)
                {
                    unosCampos.AppendLine("        private " + unCampo.Tipo + " " + unCampo.Nombre + ";");
                    // For a field named articulo with Objeto oItems, this emits "this.articulo =
                    // (SAPbobsCOM.Items)ConexionVO.Compania.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);".
                    // The generated class therefore needs ConexionVO.Compania connected when it is
                    // constructed.
                    unaCreacion.AppendLine("            this." + unCampo.Nombre + " = (" + unCampo.Tipo + ")ConexionVO.Compania.GetBusinessObject(SAPbobsCOM.BoObjectTypes." + unCampo.Objeto + ");");
                }
                // The template must be embedded under exactly this manifest name. If it is not,
                // GetManifestResourceStream returns null and the StreamReader constructor throws.
                using (StreamReader unLector = new StreamReader(typeof(Controlador).Assembly.GetManifestResourceStream("Plantilla.txt")))
                {
                    unCodigo = unLector.ReadToEnd();
                }
                // $CAMPO$ and $OBJETO$ come from the first field only, and $OBJETO$ drops its
                // first character, so oItems gives Items. An empty Campos list fails at Campos[0].
                unCodigo = unCodigo.Replace("$USING$", unosUsing.ToString()).Replace("$ESPACIO$", unaClase.EspacioNombres).Replace("$CLASE$", unaClase.Nombre)
                    .Replace("$CAMPOS$", unosCampos.ToString()).Replace("$CREACION$", unaCreacion.ToString())
                    .Replace("$CAMPO$", unaClase.Campos[0].Nombre).Replace("$OBJETO$", unaClase.Campos[0].Objeto.Substring(1));
                // Creates the namespace folder if it is missing; WriteAllText then replaces any
                // earlier source of the same class.
                Directory.CreateDirectory(Path.GetDirectoryName(unaRuta));
                File.WriteAllText(unaRuta + ".cs", unCodigo);

                CompilerParameters unosParametros = new CompilerParameters();
                unosParametros.OutputAssembly = unaRuta + ".dll";
                unosParametros.ReferencedAssemblies.Add("System.dll");
                // The generated code is compiled only against System, the assembly holding ClaseVO
                // and the SAPbobsCOM interop. Every namespace in ColeccionUsing must resolve
                // within those three.
                unosParametros.ReferencedAssemblies.Add(typeof(ClaseVO).Assembly.Location);
                unosParametros.ReferencedAssemblies.Add(typeof(SAPbobsCOM.Company).Assembly.Location);
                CompilerResults unosResultados = new CSharpCodeProvider().CompileAssemblyFromFile(unosParametros, unaRuta + ".cs");
                // On failure the .cs file is left on disk, and the exception message lists each
                // compiler error on its own line after the class name.
                if (unosResultados.Errors.HasErrors)
                {
                    StringBuilder unosErrores = new StringBuilder("No se pudo compilar la clase " + unaClase.Nombre + ":");
                    foreach (CompilerError unError in unosResultados.Errors)
                    {
                        unosErrores.AppendLine().Append(unError.ToString());
                    }
                    throw new Exception(unosErrores.ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private static string RutaClase(ClaseVO unaClase)
        {
            // The parts are joined by plain concatenation, so the LibreriasObjetos setting must
            // end with its own separator. For example, "Lib\" with EspacioNombres "A.B" and Nombre
            // "Articulo" gives "Lib\A.B\Articulo", to which callers add ".cs" or ".dll".
            return ConfigurationManager.AppSettings["LibreriasObjetos"] + unaClase.EspacioNombres + "\\" + unaClase.Nombre;
        }

        #endregion
    }
}
