/*
 * Computes a PID-corrected setpoint from each setpoint and measurement, and on Windows logs each
 * corrected sample to one PID.csv file shared by all instances. The first instance opens the file
 * and writes the header row. Each instance adds itself to a shared count, and Close removes it,
 * closing the stream when the count reaches zero. Reset clears the integral and error history and
 * restarts a countdown during which Sample passes the setpoint through unchanged.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using CsvHelper;
using CsvHelper.Configuration;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public class PID
    {
        private readonly float P_K = 0.2f;
        private readonly float I_K = 0.1f;
        private readonly float D_K = 0.02f;
        private readonly float DT = 0.05f;

        private float P;
        private float I;
        private float D;

        private float _errorLast = 0.0f;
        private static FileStream _fileStream;
        private static CsvWriter _csvWriter;
        private static StreamWriter _textWriter;
        private static int _instanceCount;
        /// <summary>
        /// NaN marks that no sample has arrived since construction or Reset. The first Sample
        /// stores its setpoint here, and later samples add the correction to this stored value
        /// rather than to their own setpoint.
        /// </summary>
        private float _previousSetPoint = float.NaN;
        private int _NumMeasToSkipPriorToPidControl = 20;

        public PID()
        {

            if(CdbApiManager.bIsWindows)
            {
                if (_fileStream == null)
                {
                    _fileStream = File.Open("PID.csv", FileMode.Create, FileAccess.Write);
                    _textWriter = new StreamWriter(_fileStream, Encoding.UTF8, 1024, leaveOpen: true);
                    CsvConfiguration csvConfig = new CsvConfiguration(CultureInfo.CurrentCulture);
                    _csvWriter = new CsvWriter(_textWriter, csvConfig);
                    _csvWriter.WriteField("Timestamp");
                    _csvWriter.WriteField("Cfgd Setpoint");
                    _csvWriter.WriteField("Process Var Meas");
                    _csvWriter.WriteField("Error");
                    _csvWriter.WriteField("Adj Setpoint");

                    _csvWriter.NextRecord();
                }
                _fileStream.Seek(0, SeekOrigin.End);
                _instanceCount++;
            }

        }

        public void Reset(int NumMeasToSkipPriorToPidControl = 20)
        {
            _errorLast = 0.0f;
            I = 0.0f;
            _previousSetPoint = float.NaN;
            _NumMeasToSkipPriorToPidControl = NumMeasToSkipPriorToPidControl;
        }

        public void Close()
        {
            if (CdbApiManager.bIsWindows)
            {
                // The shared stream is closed only when the last open instance closes, and the
                // static field is cleared so a later instance creates the file again.
                if (_instanceCount > 0 && --_instanceCount == 0)
                {
                    _fileStream.Close();
                    _fileStream = null;
                }
            }
        }

        public float Sample(float Setpoint, float PVMeas)
        {
            float error = Setpoint - PVMeas;
            if(float.IsNaN(_previousSetPoint))
            {
                _previousSetPoint = Setpoint;
            }

            float Controlled = 0.0f;
            // numNumMeasToSkipPriorToPidControl allows the caller to ignore errors during start up due to lack of feedback. 
            if (_NumMeasToSkipPriorToPidControl <= 0)
            {
                P = P_K * error;
                I = I + (error * I_K * DT);
                D = D_K * (error - _errorLast) / DT;

                Controlled = _previousSetPoint + (P + I + D);
                if (CdbApiManager.bIsWindows)
                {
                    _csvWriter.WriteField(DateTime.Now.ToString("h\\:mm:ss tt"));
                    _csvWriter.WriteField(Setpoint);
                    _csvWriter.WriteField(PVMeas);
                    _csvWriter.WriteField(error);
                    _csvWriter.WriteField(Controlled);
                    _csvWriter.NextRecord();

                    // Flushing all three layers after each row puts every record into the file
                    // straight away.
                    _csvWriter.Flush();
                    _textWriter.Flush();
                    _fileStream.Flush();
                }
                _errorLast = error;
            }
            else
            {
                _NumMeasToSkipPriorToPidControl--;
                Controlled = Setpoint;
            }
            return Controlled;
        }
    }
}
