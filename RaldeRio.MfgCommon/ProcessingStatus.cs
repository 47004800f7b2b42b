using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace RaldeRio.MfgCommon
{
    /// <summary>
    /// Zpracování úspěšné/neúspěšné
    /// </summary>
    public class ProcessingStatus
    {
        /// <summary>
        /// The numeric order matters: severity is compared by value in ProcessStatusResult, with
        /// Errors highest.
        /// </summary>
        public enum StatValues
        {
            Ok = 0, Warnings = 1, Errors = 2
        }
        public enum Language
        {
            cz, en
        }
        private Language mLanguage = Language.cz;
        private List<string> mListOfWarnings = new List<string>();
        private List<string> mListOfErrors = new List<string>();
        private Color mColorBackOk = Color.FromArgb(224, 255, 224);
        private Color mColorBackWarning = Color.FromArgb(255, 255, 192);
        private Color mColorBackError = Color.FromArgb(255, 192, 192);
        /// <summary>
        /// Zpracování úspěšné/neúspěšné
        /// </summary>
        public ProcessingStatus()
        {
            this.Value = StatValues.Ok;
        }

        /// <summary>
        /// Zpracování úspěšné/neúspěšné
        /// </summary>
        public ProcessingStatus(Language language)
        {
            this.Value = StatValues.Ok;
            mLanguage = language;
        }

        /// <summary>
        /// Stav
        /// </summary>
        public StatValues Value { get; private set; }

        /// <summary>
        /// Stav
        /// </summary>
        public int ValueAsInt
        {
            get
            {
                return (int)Value;
            }
        }
        /// <summary>
        /// Stav v textové podobě
        /// </summary>
        public String ValueAsString
        {
            get
            {
                return GetStatusValueAsString(Value);
            }
        }

        private String GetStatusValueAsString(StatValues statValue)
        {
            // English uses the enum names. Czech keeps "Ok" and translates only the other two.
            if (mLanguage == Language.en)
                return statValue.ToString();
            else
            {
                if (statValue == StatValues.Ok)
                    return statValue.ToString();
                else if (statValue == StatValues.Warnings)
                    return "Výhrady";
                else
                    return "Chyby";

            }
        }

        /// <summary>
        /// seznam výhrad
        /// </summary>
        public List<String> ListOfWarnings
        {
            // The live list is returned, so callers who add to it directly do not change Value.
            get
            {
                return mListOfWarnings;
            }
        }

        /// <summary>
        /// seznam chyb
        /// </summary>
        public List<String> ListOfErrors
        {
            get
            {
                return mListOfErrors;
            }
        }

        /// <summary>
        /// Přidej výhradu
        /// </summary>
        /// <param name="warningDescription"></param>
        /// <returns></returns>
        public ProcessingStatus AddWarning(String warningDescription)
        {
            // přepsat status pouze tam, kde již nebylo zjištěno chybové stav procesu
            if (Value == StatValues.Ok)
                Value = StatValues.Warnings;

            // přidat popis stavu do seznamu výhrad
            mListOfWarnings.Add(warningDescription);

            return this;
        }

        /// <summary>
        /// Přidej chybu
        /// </summary>
        /// <param name="errorDescription"></param>
        /// <returns></returns>
        public ProcessingStatus AddError(String errorDescription)
        {
            // přepsat status na jakýkoliv jiný stav, než je "chyba"
            Value = StatValues.Errors;

            // přidat popis stavu do seznamu chyb
            mListOfErrors.Add(errorDescription);

            return this;
        }

        /// <summary>
        /// Smaž stav
        /// </summary>
        public void Reset()
        {
            mListOfWarnings.Clear();
            mListOfErrors.Clear();
            Value = StatValues.Ok;

        }

        /// <summary>
        /// Nastavení opravených barev statusů
        /// </summary>
        /// <param name="colors"></param>
        public void SetColors(Dictionary<StatValues, Color> colors)
        {
            if (colors == null)
                return;
            foreach (var item in colors)
            {
                switch (item.Key)
                {
                    case StatValues.Ok:
                        mColorBackOk = item.Value;
                        break;
                    case StatValues.Warnings:
                        mColorBackWarning = item.Value;
                        break;
                    case StatValues.Errors:
                        mColorBackError = item.Value;
                        break;
                    default:
                        // Reached only for integer values cast to StatValues that are outside the
                        // defined members.
                        throw new NotImplementedException(
                            "neimplementované přiřazení barvy statusu: " + item.Key);
                }
            }
        }

        /// <summary>
        /// Vrať korespondující barvu pro daný status zpracování
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Color GetColor()
        {
            Color c = mColorBackOk;
            // navolit barvu podle stavu
            if (this.Value == StatValues.Warnings)
                c = mColorBackWarning;
            else if (this.Value == StatValues.Errors)
                c = mColorBackError;
            return c;
        }

        /// <summary>
        /// Zjisti výsledek zpracování spojením dvou výsledků - níže a výše postiženého
        /// </summary>
        /// <param name="processingStatusJoining"></param>
        /// <returns></returns>
        public StatValues ProcessStatusResult(ProcessingStatus processingStatusJoining)
        {
            // Returns the more severe of the two states and changes neither object. A null
            // argument throws.
            return (StatValues)Math.Max(ValueAsInt, processingStatusJoining.ValueAsInt);
        }

        /// <summary>
        /// Zjisti výsledek zpracování
        /// </summary>
        /// <param name="statusValue"></param>
        /// <returns></returns>
        public StatValues ProcessStatusResult(StatValues statusValue)
        {
            return (StatValues)Math.Max(ValueAsInt, (int)statusValue);
        }

        /// <summary>
        /// Vrať kompletní report o výsledcích zpracování
        /// </summary>
        /// <param name="reportHeader"></param>
        /// <returns></returns>
        public String GetReport(String reportHeader)
        {
            // The header line comes first. For Ok it is followed only by the status name.
            // Otherwise each non-empty list is printed with its heading, and a missing list falls
            // back to a bare status line only when it matches Value.
            String result = String.Format("{0}\r\n", reportHeader);

            if(Value == StatValues.Ok){
                result += String.Format("\t- {0}\r\n", GetStatusValueAsString(Value));
            }
            else
            {
                // přidat seznam výhrad
                if (ListOfWarnings.Count > 0)
                    result += String.Format("{0}:\r\n\t- {1}\r\n", GetStatusValueAsString(StatValues.Warnings), String.Join("\r\n\t- ", ListOfWarnings));
                else if (Value == StatValues.Warnings)
                    result += String.Format("\t- {0}\r\n", GetStatusValueAsString(Value));

                // přidat seznam chyb
                if (ListOfErrors.Count > 0)
                    result += String.Format("{0}:\r\n\t- {1}\r\n", GetStatusValueAsString(StatValues.Errors), String.Join("\r\n\t- ", ListOfErrors));
                else if (Value == StatValues.Errors)
                    result += String.Format("\t- {0}\r\n", GetStatusValueAsString(Value));
            }
            return result;
        }
    }
}
