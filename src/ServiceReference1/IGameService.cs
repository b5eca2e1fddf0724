using System;
using System.CodeDom.Compiler;
using System.Data;
using System.ServiceModel;

namespace ProjectTower.ServiceReference1
{
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(ConfigurationName = "ServiceReference1.IGameService")]
    public interface IGameService
    {
        [OperationContract(Action = "http://tempuri.org/IGameService/SetGameVariable", ReplyAction = "http://tempuri.org/IGameService/SetGameVariableResponse")]
        string SetGameVariable(string name, string value);

        [OperationContract(Action = "http://tempuri.org/IGameService/DeleteGameVariable", ReplyAction = "http://tempuri.org/IGameService/DeleteGameVariableResponse")]
        string DeleteGameVariable(string name);

        [OperationContract(Action = "http://tempuri.org/IGameService/GetGameVariable", ReplyAction = "http://tempuri.org/IGameService/GetGameVariableResponse")]
        string GetGameVariable(string name);

        [OperationContract(Action = "http://tempuri.org/IGameService/AddToGameVariable", ReplyAction = "http://tempuri.org/IGameService/AddToGameVariableResponse")]
        string AddToGameVariable(string name, string value);

        [OperationContract(Action = "http://tempuri.org/IGameService/SubtractFromGameVariable", ReplyAction = "http://tempuri.org/IGameService/SubtractFromGameVariableResponse")]
        string SubtractFromGameVariable(string name, string value);

        [OperationContract(Action = "http://tempuri.org/IGameService/AddMessage", ReplyAction = "http://tempuri.org/IGameService/AddMessageResponse")]
        string AddMessage(string author, string message, int x, int y, string recipient);

        [OperationContract(Action = "http://tempuri.org/IGameService/GetCloseMessages", ReplyAction = "http://tempuri.org/IGameService/GetCloseMessagesResponse")]
        DataSet GetCloseMessages(int x, int y, int range);

        [OperationContract(Action = "http://tempuri.org/IGameService/GetCloseMessagesMod", ReplyAction = "http://tempuri.org/IGameService/GetCloseMessagesModResponse")]
        DataSet GetCloseMessagesMod(int x, int y, int range, int mod, int modVal);

        [OperationContract(Action = "http://tempuri.org/IGameService/AddSequence", ReplyAction = "http://tempuri.org/IGameService/AddSequenceResponse")]
        string AddSequence(string author, string equipment, string sequence, int x, int y);

        [OperationContract(Action = "http://tempuri.org/IGameService/GetCloseSequences", ReplyAction = "http://tempuri.org/IGameService/GetCloseSequencesResponse")]
        DataSet GetCloseSequences(int x, int y, int range);

        [OperationContract(Action = "http://tempuri.org/IGameService/GetCloseDeaths", ReplyAction = "http://tempuri.org/IGameService/GetCloseDeathsResponse")]
        DataSet GetCloseDeaths(int x, int y, int range);

        [OperationContract(Action = "http://tempuri.org/IGameService/GetEvent", ReplyAction = "http://tempuri.org/IGameService/GetEventResponse")]
        string GetEvent(string title);

        [OperationContract(Action = "http://tempuri.org/IGameService/SetEvent", ReplyAction = "http://tempuri.org/IGameService/SetEventResponse")]
        string SetEvent(string title);
    }
}
