/*
 * Maps the "ambiente" table through sqlite-net attributes and adds helpers for the rows in
 * "tarefa" and "parametro" that belong to it through AmbienteId equal to this Id. Every helper
 * takes an open SQLiteConnection from the caller. GetTarefa reads the schedule or supplies a
 * default. SalvarArgumentos replaces the whole argument list. Remover deletes the dependent rows
 * before the row itself.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace Lorrara.MKR.Kernel.Model
{
    [Table("ambiente")]
    public class Ambiente
    {
        [PrimaryKey]
        [AutoIncrement, Indexed]
        public Int32 Id { get; set; }

        [MaxLength(255)]
        public String Guid { get; set; }

        [MaxLength(255)]
        public String Description { get; set; }
        public Boolean Enabled { get; set; }

        [MaxLength(255)]
        public String NmProcess { get; set; }

        [MaxLength(1000)]
        public String ExecutablePath { get; set; }

        [MaxLength(50)]
        public String IdEmpresa { get; set; }

        [MaxLength(1000)]
        public String DiretorioPath { get; set; }
        public Boolean Atualizar { get; set; }
        public Boolean IsShutdown { get; set; }
        public Boolean ForcarAtualizacao { get; set; }
        public Boolean IsService { get; set; }
        public String Muc { get; set; }

        public DateTime Data { get; set; }
        
        public Tarefa GetTarefa(SQLiteConnection c)
        {
            // Find returns null when no row matches. The default built below is not inserted, so a
            // caller must insert it to keep it.
            Tarefa tarefa = c.Find<Tarefa>(x => x.AmbienteId == this.Id);
            if (tarefa == null)
            {
                tarefa = new Tarefa
                {
                    Intervalo = new TimeSpan(0, 0, 30),
                };
            }
            return tarefa;
        }

        public String GetExecutabelPath()
        {
            // Only the literal, case-sensitive "%APPDATA%" token is replaced, and it maps to the
            // local (not roaming) application data folder. A null path stays null.
            return this.ExecutablePath != null ? this.ExecutablePath.Replace("%APPDATA%", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) : null;
        }


        public void RemoverArgumentos(SQLiteConnection c)
        {
            foreach (Parametro p in c.Table<Parametro>().Where(f => f.AmbienteId == this.Id))
            {
                c.Delete(p);
            }
        }

        public void SalvarArgumentos(SQLiteConnection c, List<Parametro> parameters)
        {
            // All old rows are deleted first, so the saved set equals the given list. A null list
            // leaves the Ambiente with no arguments.
            this.RemoverArgumentos(c);

            if (parameters != null)
            {
                // Indice is reassigned by list position, ignoring any incoming Indice. Three
                // parameters are stored as 0, 1 and 2, each as a new auto-incremented row.
                int index = 0;
                foreach (Parametro p in parameters)
                {
                    c.Insert(new Parametro
                    {
                        AmbienteId = this.Id,
                        Tipo = p.Tipo,
                        Indice = index++,
                        Chave = p.Chave,
                        Valor = p.Valor
                    });
                }
            }

        }

        public void Remover(SQLiteConnection c)
        {
            // An Id of 0 or less means the row was never inserted, so nothing is deleted.
            if (this.Id <= 0) return;

            this.RemoverArgumentos(c);
            this.RemoverTarefa(c);
            c.Delete(this);
        }

        private void RemoverTarefa(SQLiteConnection c)
        {
            foreach (Tarefa tarefa in c.Table<Tarefa>().Where(f => f.AmbienteId == this.Id))
            {
                c.Delete(tarefa);
            }
        }

    }
}
