/*
 * Carries one batch of buffered readings from the service to the client as a serializable data
 * contract. It holds analog channel series, PID element series, generated-function samples,
 * per-function and per-totalizer series, per-digital-input series and the IO module's error flag.
 * MineNoService.getData builds it through the full constructor from copies of its buffers, so
 * later clearing of those buffers leaves a returned object unchanged.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SyteTia
{
    /// <summary>
    /// Only the [DataMember] properties are serialized; the private fields travel through them.
    /// </summary>
    [DataContract]
    public class Acquisition
    {
        private MineNoFlagEnum flag;
        private AcqData[] acqDatas;
        private PIDData[] pidDatas;
        private List<float> genFunctionDatas;
        /// <summary>
        /// Outer index follows the service's function list order; each inner list holds one value
        /// per data tick since the last request.
        /// </summary>
        private List<List<float>> functionDatas;
        private List<List<float>> totalizerDatas;
        /// <summary>
        /// Outer index is the digital input number (the service fills six); inner lists hold one
        /// sample per tick.
        /// </summary>
        private List<List<bool>> digitDatas;

        /// <summary>
        /// Null series mean no data; the flag defaults to NO_ERROR.
        /// </summary>
        public Acquisition()
        {
            acqDatas = null;
            pidDatas = null;
            functionDatas = null;
            genFunctionDatas = null;
            digitDatas = null;
            flag = MineNoFlagEnum.NO_ERROR;
        }

        /// <summary>
        /// Stores the given references as they are, so callers must pass lists nobody else will
        /// change.
        /// </summary>
        public Acquisition(AcqData[] ad, PIDData[] pd, List<float> gfd, List<List<float>> fd,List<List<float>> td, List<List<bool>> dd, MineNoFlagEnum f)
        {
            acqDatas = ad;
            pidDatas = pd;
            genFunctionDatas = gfd;
            functionDatas = fd;
            totalizerDatas = td;
            digitDatas = dd;
            flag = f;
        }

        [DataMember]
        public AcqData[] Datas
        {
            set 
            {
                acqDatas = value;
            }
            get
            {
                return acqDatas;
            }
        }

        [DataMember]
        public PIDData[] PIDDatas
        {
            set 
            {
                pidDatas = value;
            }
            get
            {
                return pidDatas;
            }
        }

        [DataMember]
        public List<float> GeneratedFunctionDatas
        {
            set
            {
                genFunctionDatas = value;
            }
            get
            {
                return genFunctionDatas;
            }
        }

        [DataMember]
        public List<List<float>> FunctionDatas
        {
            set 
            {
                functionDatas = value;
            }
            get
            {
                return functionDatas;
            }
        }

        [DataMember]
        public List<List<float>> TotalizerDatas
        {
            set
            {
                totalizerDatas = value;
            }
            get
            {
                return totalizerDatas;
            }
        }

        [DataMember]
        public List<List<bool>> DigitDatas
        {
            set
            {
                digitDatas = value;
            }
            get
            {
                return digitDatas;
            }
        }

        [DataMember]
        public MineNoFlagEnum Flag
        {
            set 
            {
                flag = value;
            }
            get
            {
                return flag;
            }
        }

    }
}
