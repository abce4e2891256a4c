/*
 * Abstract template for building an X12 envelope. Build resets the per-build state, records the
 * receiver, mode and a single timestamp, then creates the interchange, the function group inside
 * it and the transaction set header, which hands off to the subclass's BuildBHT. Subclasses supply
 * the version, functional id and transaction set codes, and they add their own loops after
 * base.Build returns, using GetLoopCount for HL ids. GetX12String serializes whatever the
 * interchange holds, so it only works after Build.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using OopFactory.X12.Parsing.Model;

namespace Brinotec.Modules.PatientInsurance.Domain.Services
{
    public abstract class TransactionBuilder : ITransactionBuilder
    {
        #region internal variables

        private InterchangeReceiverEntity interchangeReceiverEntity;
        private TransactionMode transactionMode;

        private Interchange interchange;
        private FunctionGroup functionGroup;
        private Transaction transaction;
        /// <summary>
        /// Reset to zero on each Build and pre-incremented, so the first HL id is "1".
        /// </summary>
        private int HLCounter;

        private readonly Random random;
        private DateTime buildTime;

        #endregion internal variables

        protected TransactionBuilder()
        {
            // Seeded from the tick count, so builders created within the same tick produce
            // identical control-number sequences.
            random = new Random(Environment.TickCount);
        }

        public virtual void Build(InterchangeReceiverEntity source, IList<EligibilityTransactionEntity> transactions, TransactionMode mode)
        {
            HLCounter = 0;
            interchangeReceiverEntity = source;
            transactionMode = mode;
            // One timestamp is shared by the interchange, the function group and BHT, so all
            // headers agree.
            buildTime = DateTime.Now;

            BuildInterchange();
            BuildFunctionGroup();
            BuildHeader();
        }

        public virtual string GetX12String(bool addWhiteSpace = false)
        {
            // Throws if Build has not run, because interchange is still null.
            return interchange.SerializeToX12(addWhiteSpace);
        }

        #region helper methods

        protected string GetLoopCount()
        {
            return (++HLCounter).ToString(CultureInfo.InvariantCulture);
        }

        #endregion helper methods

        #region BHT01 - hardcoded in the inherited classes

        protected virtual void BuildHeader()
        {
            var tx = BuildTransactionSetHeader();
            BuildBHT(buildTime, tx);
        }

        protected abstract string Version();

        protected abstract string FunctionalIdCode();

        protected abstract string TransactionSetIdCode();

        #endregion BHT01 - hardcoded in the inherited classes

        private void BuildInterchange()
        {
            // Every mode other than Prod marks the interchange as a test.
            var testIndicator = transactionMode != TransactionMode.Prod;
            interchange = new Interchange(buildTime, GetUniqueControlNumber(), testIndicator)
            {
                InterchangeReceiverIdQualifier = "ZZ",
                InterchangeSenderIdQualifier = "ZZ",
                InterchangeReceiverId = interchangeReceiverEntity.IntercahngeReceiverId,
                InterchangeSenderId = interchangeReceiverEntity.InterchangeSenderId
            };
        }

        private void BuildFunctionGroup()
        {
            functionGroup = interchange.AddFunctionGroup(FunctionalIdCode(), buildTime, GetUniqueControlNumber(), Version());
            functionGroup.ApplicationSendersCode = interchangeReceiverEntity.ApplicationSenderCode;
            functionGroup.ApplicationReceiversCode = interchangeReceiverEntity.ApplicationReceiverCode;
        }

        protected Transaction BuildTransactionSetHeader()
        {
            // The ST control number is drawn independently of the interchange and group numbers,
            // and element 3 repeats the version.
            transaction = functionGroup.AddTransaction(TransactionSetIdCode(), GetUniqueControlNumber().ToString(CultureInfo.InvariantCulture));
            transaction.SetElement(3, Version());
            return transaction;
        }

        protected abstract void BuildBHT(DateTime dateTime, Transaction tx);

        private int GetUniqueControlNumber()
        {
            // Returns values from 1111 to 999999998, because Next excludes the upper bound. The
            // numbers are random rather than sequential, so repeats are possible.
            return random.Next(1111, 999999999);
        }
    }
}
